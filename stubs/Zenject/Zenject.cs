// Stand-in for Zenject (the dependency injection framework): [Inject] fields filled from the bindings
// that a scene's MonoInstallers make, by a SceneContext as it awakes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Only fields take [Inject] here, filled after a parameterless construction. Zenject also
    /// injects constructor parameters, properties and methods, and it can bind a contract to
    /// another concrete type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, Func<object>> bindings = new Dictionary<Type, Func<object>>();

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(this);
        }

        internal void AddSingle(Type type)
        {
            object single = null;
            bindings[type] = () =>
            {
                if (single == null)
                {
                    single = Activator.CreateInstance(type);
                    Inject(single);
                }
                return single;
            };
        }

        private object Resolve(Type type)
        {
            if (!bindings.TryGetValue(type, out var get))
            {
                throw new InvalidOperationException("Zenject: unable to resolve type '" + type + "'");
            }
            return get();
        }

        public void Inject(object injectable)
        {
            for (var t = injectable.GetType(); t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(InjectAttribute), false))
                    {
                        f.SetValue(injectable, Resolve(f.FieldType));
                    }
                }
            }
        }
    }

    public class ConcreteIdBinderGeneric<TContract>
    {
        private readonly DiContainer container;

        internal ConcreteIdBinderGeneric(DiContainer container)
        {
            this.container = container;
        }

        public void AsSingle()
        {
            container.AddSingle(typeof(TContract));
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private void Awake()
        {
            var container = new DiContainer();
            foreach (var installer in Installers)
            {
                installer.Install(container);
            }
            foreach (var behaviour in transform.root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                container.Inject(behaviour);
            }
        }
    }
}
