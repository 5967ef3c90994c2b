/*
 * Holds one constant message string that other code can read by name.
 */
namespace Velrevio.TFS
{
    public static class PredefinedErrors
    {
        
        public const string ADD_TASK_CANCELED_MSG = "If you are reading this, you are probably thinking 'F**K IS THIS SH**T'? Explanation in the comment on the left.";
    }
}
