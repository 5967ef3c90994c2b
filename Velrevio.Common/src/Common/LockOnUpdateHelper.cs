/*
 * Keeps one process-wide flag; the setter takes the lock only when the value differs, while the
 * getter reads without a lock.
 */
namespace Velrevio.Common
{
  public static class LockOnUpdateHelper
  {
    private static bool _IsLocked;
    private static object syncObj = new object();

    public static bool IsLocked
    {
      get
      {
        return _IsLocked;
      }
      set
      {
        if (_IsLocked != value)
        {
          lock (syncObj)
          {
            _IsLocked = value;
          }
        }
      }
    }
  }
}
