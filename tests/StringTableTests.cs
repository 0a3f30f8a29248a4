/*
 * Uses reflection to check that the two generated string tables each expose exactly the expected
 * number of public static string properties, and that reading every one of them returns a
 * non-empty string.
 */
using IXVEVO.JALRAREN.Utils.MgrTran.Resources;
using IXVEVO.JALRAREN.Utils.MgrTran.Resources.JALRAREN;

using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace IXVEVO.JALRAREN.Utils.MgrTran.Tests
{
    /// <summary>
    /// The generated string tables have a resource entry behind every accessor.
    /// </summary>
    public class StringTableTests
    {
        [Theory]
        [InlineData(typeof(TRStrings), 499)]
        [InlineData(typeof(CDXTRStrings), 56)]
        public void EveryAccessorFindsItsString(Type table, int count)
        {
            PropertyInfo[] accessors = table.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToArray();

            Assert.Equal(count, accessors.Length);
            // Passing the property name as the message means a failure names the accessor whose
            // resource entry is empty or missing.
            Assert.All(accessors, p => Assert.False(String.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
        }
    }
}
