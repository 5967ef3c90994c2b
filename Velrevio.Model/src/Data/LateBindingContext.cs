using System;
using System.Collections.Generic;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// Collects links between copied entities that can only be made once the target is copied too.
    /// </summary>
    public interface ILateBindingContext
    {
        void AddBinding<T>(Action<T> assign, Func<T> resolve) where T : class;
    }

    /// <summary>
    /// ResolveBindings assigns every binding whose target can be found (the finder gives null while
    /// it is missing). An assignment may add new bindings, so it passes again until none are left
    /// or a pass resolves nothing; it returns the bindings left unresolved and the number of passes.
    /// </summary>
    public class LateBindingContext : ILateBindingContext
    {
        private List<Func<bool>> bindings = new List<Func<bool>>();

        public void AddBinding<T>(Action<T> assign, Func<T> resolve) where T : class
        {
            lock (bindings)
                bindings.Add(() =>
                {
                    var target = resolve();
                    if (target == null)
                        return false;
                    assign(target);
                    return true;
                });
        }

        public Tuple<int, int> ResolveBindings()
        {
            var loops = 0;
            while (true)
            {
                List<Func<bool>> pending;
                lock (bindings)
                {
                    pending = bindings;
                    bindings = new List<Func<bool>>();
                }
                loops++;
                var unresolved = pending.FindAll(b => !b());
                lock (bindings)
                {
                    bindings.AddRange(unresolved);
                    if (bindings.Count == 0 || (unresolved.Count == pending.Count && bindings.Count == unresolved.Count))
                        return Tuple.Create(bindings.Count, loops);
                }
            }
        }
    }
}
