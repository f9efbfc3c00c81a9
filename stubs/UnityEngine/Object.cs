// Stand-in for Unity's Object, Destroy, Instantiate and Find (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed one compares equal to null, as in Unity.</summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Deferred to the end of the frame; a GameObject takes its children along.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (!Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        /// <summary>Keeps the root of the object (or of the component's object) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null || go.destroyed) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Components on active in-scene objects, in creation order, subclasses included.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
                return Engine.objects.Where(g => g.isLiveActive).Cast<T>().ToArray();
            return Engine.components.Where(c => c is T && c.gameObject.isLiveActive).Cast<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => clone(original, null, false);
        /// <summary>Copies original's object hierarchy under parent (local values kept, so a prefab at the origin lands on parent).</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => clone(original, parent, true);

        static T clone<T>(T original, Transform parent, bool underParent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = copyTree(src, map);
            copy.prefab = true;                       // kept out of the scene until the fields are in place
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    copyFields(from, (Component)pair.Value, map);
            Transform t = copy.transform;
            if (underParent)
            {
                t.localPosition = src.transform.localPosition;
                t.localRotation = src.transform.localRotation;
            }
            else
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
            }
            t.localScale = src.transform.localScale;
            GameObject.changeHierarchy(copy, () =>
            {
                copy.prefab = false;
                if (underParent && !(parent is null)) t.setParent(parent, false);
            });
            return (T)map[original];
        }

        static GameObject copyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, prefab = true };
            go.activeSelf = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c is Transform tr)
                {
                    map[tr] = go.transform;
                    go.transform.localPosition = tr.localPosition;
                    go.transform.localRotation = tr.localRotation;
                    go.transform.localScale = tr.localScale;
                }
                else map[c] = go.addComponent(c.GetType());
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = copyTree(child.gameObject, map);
                cc.prefab = false;
                cc.transform.setParent(go.transform, false);
            }
            return go;
        }

        // Serialized fields only, as Unity: public or [SerializeField] in game types; all data of engine types.
        static void copyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // Public fields are copied whatever their type and even when readonly, so a
                    // public readonly field or a public Dictionary reaches the clone here. Unity's
                    // Instantiate copies only what it can serialize and leaves such fields at
                    // their initial values.
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, remap(f.GetValue(from), map));
                }
            }
        }

        static object remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case UnityEvent e: return e.copy();
                case Array a when a.Rank == 1:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(remap(a.GetValue(i), map), i);
                    return na;
                case Array a: return a.Clone();
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in l) nl.Add(remap(item, map));
                    return nl;
                // Any other reference is passed on as it is, so an object of a plain
                // [Serializable] class held in a field is shared by the original and the clone
                // here. Unity gives the clone its own copy.
                default: return v;
            }
        }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
