/*
 * Exposes a fixed code, 28000000, which both translation classes pass to their LoggerEngine
 * constructors.
 */
namespace IXVEVO.JALRAREN.Utils.MgrTran {
  public static class RtnCMgrTrans {
    public static int Code {
      get { return 28000000; }
    }
  }
}
