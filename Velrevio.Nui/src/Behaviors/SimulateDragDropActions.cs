/*
 * Lets code drive ListDragDropBehavior without a real mouse. An interaction request carries a
 * SimulateDragData whose key identifies a simulated cursor and whose Data is the dragged item. The
 * two trigger actions on an ItemsControl pass these to the behavior's SimulateDrag or
 * SimulateDrop.
 */
namespace Velrevio.Nui.Behaviors {
    using Velrevio.Nui.Behaviors;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class SimulateDragData {
        public object SimulatedCursorKey { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// The generic form only narrows Data. The hiding property stores into the base property, so
    /// both views read the same object, and the getter returns null when the stored object is not a
    /// T.
    /// </summary>
    public class SimulateDragData<T> : SimulateDragData where T : class {
        public SimulateDragData(object key, T data) {
            SimulatedCursorKey = key;
            Data = data;
        }

        public new T Data {
            get { return base.Data as T; }
            set { base.Data = value; }
        }
    }

    public class SimulateDragInteractionRequest<T> :
        InteractionRequest<SimulateDragData<T>> where T : class {
    }

    public class SimulateListDragAction : TriggerAction<ItemsControl> {
        protected override void Invoke(object parameter) {
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null) return;

            var sim = args.Context as SimulateDragData;
            if (sim == null) return;

            // The first attached ListDragDropBehavior is used. Without one the action throws
            // instead of quietly dropping the request.
            var listDragDropBehavior = Interaction.GetBehaviors(this.AssociatedObject).Where(b => b is ListDragDropBehavior).FirstOrDefault() as ListDragDropBehavior;
            if (listDragDropBehavior == null) throw new InvalidOperationException("ItemsControl must have ListDragDropBehavior attached to use SimulateListDragAction");

            listDragDropBehavior.SimulateDrag(sim.SimulatedCursorKey, sim.Data);
        }
    }

    public class SimulateListDropAction : TriggerAction<ItemsControl> {
        protected override void Invoke(object parameter) {
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null) return;

            var sim = args.Context as SimulateDragData;
            if (sim == null) return;

            var listDragDropBehavior = Interaction.GetBehaviors(this.AssociatedObject).Where(b => b is ListDragDropBehavior).FirstOrDefault() as ListDragDropBehavior;
            if (listDragDropBehavior == null)
                throw new InvalidOperationException("ItemsControl must have ListDragDropBehavior attached to use SimulateListDragAction");

            listDragDropBehavior.SimulateDrop(sim.SimulatedCursorKey, sim.Data);
        }
    }
}
