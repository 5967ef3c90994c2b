/*
 * Keeps a separate undo/redo CommandStack for each context object and sends undo, redo, enqueue
 * and clear-active to the active one. Start subscribes the handlers to the event aggregator, so
 * other code can drive it by publishing events. UndoCommand and RedoCommand wrap Undo and Redo
 * with CanUndo and CanRedo. Each state change calls CommandManager.InvalidateRequerySuggested so
 * bound controls re-query them. With no active context, Enqueue and ClearActive do nothing, and
 * Undo and Redo only publish their analytics event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;

namespace Velrevio.Common.Undo
{
    public class CommandStackController : ICommandStackController
    {
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Stacks stay here when another context becomes active, so switching back restores that
        /// context's history.
        /// </summary>
        private Dictionary<object, CommandStack> stacks = new Dictionary<object, CommandStack>();
        private CommandStack activeStack = null;
        private object activeContext = null;
        public DelegateCommand<object> UndoCommand { get; set; }
        public DelegateCommand<object> RedoCommand { get; set; }

        public CommandStackController(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            UndoCommand = new DelegateCommand<object>(o => this.Undo(), o => CanUndo());
            RedoCommand = new DelegateCommand<object>(o => this.Redo(), o => CanRedo());
        }

        public void Start()
        {
            // Passing true keeps strong references to the handlers, so the lambda subscriptions
            // are not collected.
            eventAggregator.GetEvent<CommandStackEnqueueEvent>().Subscribe(Enqueue, true);
            eventAggregator.GetEvent<CommandStackClearEvent>().Subscribe(o => ClearActive(), true);
            eventAggregator.GetEvent<CommandStackClearAllEvent>().Subscribe(o => ClearAll(), true);
            eventAggregator.GetEvent<CommandStackSetContextEvent>().Subscribe(SetContext, true);
            eventAggregator.GetEvent<CommandStackRemoveCommandEvent>().Subscribe(RemoveCommand, true);
        }

        /// <summary>
        /// A null context deactivates undo; an unseen context gets a new empty stack, and a known
        /// one reuses its stack.
        /// </summary>
        public void SetContext(object undoContext)
        {
            if (undoContext != null)
            {
                if (stacks.ContainsKey(undoContext))
                    activeStack = stacks[undoContext];
                else
                {
                    activeStack = new CommandStack();
                    stacks[undoContext] = activeStack;
                }
                activeContext = undoContext;
            }
            else 
            {
                activeStack = null;
                activeContext = null;
            }
            CommandManager.InvalidateRequerySuggested();
        }

        public void DeleteContext(object undoContext)
        {
            if (stacks.ContainsKey(undoContext))
                stacks.Remove(undoContext);

            // Compared by reference; a deleted context that was active leaves no active stack.
            if (activeContext == undoContext)
            {
                activeContext = null;
                activeStack = null;
            }
            CommandManager.InvalidateRequerySuggested();
        }

        public void Undo()
        {
            // Analytics are published before the null check, so they go out even when nothing is
            // undone.
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Undo"});
            if (activeStack != null)
            {
                eventAggregator.GetEvent<TraceEvent>().Publish("Undoing from command stack");
                activeStack.Undo();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool CanUndo()
        {
            return activeStack != null && activeStack.CanUndo;
        }

        public void Redo()
        {
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs { Title = "Board", Url = "Board/Redo" });
            if (activeStack != null)
            {
                eventAggregator.GetEvent<TraceEvent>().Publish("Redoing from command stack");
                activeStack.Redo();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool CanRedo()
        {
            return activeStack != null && activeStack.CanRedo;
        }

        public void Enqueue(CommandItem item)
        {
            if (activeStack != null)
            {
                activeStack.Enqueue(item);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Removes the item from every context's stack, not only the active one.
        /// </summary>
        public void RemoveCommand(CommandItem item)
        {
            eventAggregator.GetEvent<TraceEvent>().Publish("Removing from command stack: " + (item != null ? item.GetType().Name : "null item"));
            foreach (CommandStack stack in stacks.Values)
                stack.RemoveCommand(item);
            CommandManager.InvalidateRequerySuggested();
        }

        public void ClearActive()
        {
            if (activeStack != null)
            {
                activeStack.Clear();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Drops every context's history as well as the active selection.
        /// </summary>
        public void ClearAll()
        {
            stacks.Clear();
            activeStack = null;
            activeContext = null;
            try
            {
                CommandManager.InvalidateRequerySuggested();
            }
            catch (System.InvalidOperationException)
            {
                // Ignore - we may be off the dispatcher thread, which is unlikely but may happen in tests.
            }
        }
    }

    /// <summary>
    /// Payload is the command to push onto the active stack.
    /// </summary>
    public class CommandStackEnqueueEvent : CompositePresentationEvent<CommandItem>
    { }
    
    public class CommandStackClearEvent : CompositePresentationEvent<object>
    { }

    public class CommandStackClearAllEvent : CompositePresentationEvent<object>
    { }

    /// <summary>
    /// Payload is the context object to activate, or null to deactivate.
    /// </summary>
    public class CommandStackSetContextEvent : CompositePresentationEvent<object>
    { }

    public class CommandStackRemoveCommandEvent : CompositePresentationEvent<CommandItem>
    { }
}
