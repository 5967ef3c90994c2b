// Stand-in for Microsoft.Practices.Unity (Unity 2), written from the project's calls.
// Unity 2 builds a type with its longest public constructor, even when some parameters can only
// come from ParameterOverrides (for example an abstract Binding). Unity 5 by default skips such
// constructors and its Legacy extension sorts them wrongly, so this extension sets the choice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Extension;
using Unity.Processors;

namespace Microsoft.Practices.Unity
{
    internal class LongestConstructorExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            var processor = ((IEnumerable<MemberProcessor>)Context.BuildPlanStrategies).OfType<ConstructorProcessor>().First();
            processor.SelectMethod = Select;
        }

        static object Select(Type type, ConstructorInfo[] constructors)
        {
            if (type.IsInterface || type.IsAbstract)
                return new InvalidOperationException("The type " + type.Name + " is an interface or abstract class and cannot be constructed. Register a type mapping for it.");
            if (type == typeof(string) || typeof(Delegate).IsAssignableFrom(type))
                return new InvalidOperationException("The type " + type.Name + " cannot be constructed by the container.");
            var sorted = constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).ToArray();
            if (sorted.Length == 0)
                return null;
            if (sorted.Length > 1 && sorted[0].GetParameters().Length == sorted[1].GetParameters().Length)
                return new InvalidOperationException(string.Format("The type {0} has multiple constructors of length {1}. Unable to disambiguate.",
                    type.Name, sorted[0].GetParameters().Length));
            return sorted[0];
        }
    }
}
