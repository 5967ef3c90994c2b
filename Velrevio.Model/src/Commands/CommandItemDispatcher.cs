/*
 * Maps command types to the command-item types that handle them, and replays a command's Do or
 * Undo as a notification through such an item. The map is built lazily on first use by scanning
 * loaded assemblies. Each call then resolves an item from the Unity container with this
 * dispatcher's workspace context injected, flags the args as a notification and calls
 * NotificationDo or NotificationUndo. Both methods return false when the type name does not
 * resolve or no item handles it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;

namespace Velrevio.Model.Commands
{
    public class CommandItemDispatcher : ICommandItemDispatcher
    {
        private readonly IUnityContainer container;
        private readonly IVelrevioWorkspaceContext context;
        /// <summary>
        /// This stays false until InitializeMap has run, and both Execute methods check it first.
        /// </summary>
        private bool mapLoaded = false;

        private Dictionary<Type, Type> argsToCommandItemMap = new Dictionary<Type, Type>();
        private Dictionary<Type, Type> undoArgsToCommandItemMap = new Dictionary<Type, Type>();
        private Dictionary<Type, Type> commandToCommandItemMap = new Dictionary<Type, Type>();

        public CommandItemDispatcher(IUnityContainer container, IVelrevioWorkspaceContext context)
        {
            this.container = container;
            this.context = context;
        }

        public bool ExecuteNotify(string typeName, VelrevioCommandArgs args)
        {
            if (!mapLoaded)
                InitializeMap();

            // Lookup is by the command's type (args types may be shared by two commands), so a
            // command no item wraps returns false.
            var commandType = Type.GetType(typeName);
            if (commandType == null || !commandToCommandItemMap.ContainsKey(commandType))
                return false;

            var type = commandToCommandItemMap[commandType];

            // The "context" override fills the item constructor's parameter of that name with this
            // dispatcher's context.
            var item = container.Resolve(type, new ParameterOverride("context", context)) as IWorkspaceCommandItemNotify;

            args.IsNotification = true;
            item.NotificationDo(args);

            return true;
        }

        public bool ExecuteNotifyUndo(string typeName, VelrevioCommandUndoArgs args)
        {
            if (!mapLoaded)
                InitializeMap();

            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library; otherwise it returns null, which gives false.
            var commandType = Type.GetType(typeName);
            if (commandType == null || !commandToCommandItemMap.ContainsKey(commandType))
                return false;

            var type = commandToCommandItemMap[commandType];

            var item = container.Resolve(type, new ParameterOverride("context", context)) as IWorkspaceCommandItemNotify;

            args.IsNotification = true;
            item.NotificationUndo(args);

            return true;
        }

        /// <summary>
        /// Picks exported types whose direct base type name starts with WorkspaceCommandItem and
        /// whose base type has three generic arguments, read as command, args and undo-args types.
        /// A later type with the same argument overwrites an earlier one. Assemblies loaded after
        /// this runs are not scanned unless InitializeMap is called again.
        /// </summary>
        public void InitializeMap()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);
            var types = asms.SelectMany(a => a.GetExportedTypes());

            var commandItems = types.Where(t => t.BaseType != null &&
                                    t.BaseType.Name.StartsWith("WorkspaceCommandItem"));

            foreach (var commandItemType in commandItems)
            {
                var genArgs = commandItemType.BaseType.GetGenericArguments();
                
                if (genArgs.Length != 3)
                    continue;

                commandToCommandItemMap[genArgs[0]] = commandItemType;
                argsToCommandItemMap[genArgs[1]] = commandItemType;
                undoArgsToCommandItemMap[genArgs[2]] = commandItemType;
            }
            mapLoaded = true;
        }
    }
}
