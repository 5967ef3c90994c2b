/*
 * Fetches localized failure messages for a command's Do, Undo or Redo, using a resource key built
 * from the command's runtime type name.
 */
using Velrevio.Common.Localization;

namespace Velrevio.Model.Commands
{
    public static class CommandFailureLocalizeHelper
    {
        public static string LocalizeDoFailure(object command)
        {
            // For a command of a class named Foo, the key is Foo.DoFailure; the namespace is not
            // part of it.
            return ResourceManager.Current.GetString(string.Format("{0}.DoFailure", command.GetType().Name));
        }

        public static string LocalizeUndoFailure(object command)
        {
            return ResourceManager.Current.GetString(string.Format("{0}.UndoFailure", command.GetType().Name));
        }

        public static string LocalizeRedoFailure(object command)
        {
            return ResourceManager.Current.GetString(string.Format("{0}.RedoFailure", command.GetType().Name));
        }
    }
}
