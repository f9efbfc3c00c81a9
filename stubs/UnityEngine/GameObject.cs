// Stand-in for Unity's GameObject, Component and Behaviour (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        string objectName;
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;        // root of a host prefab: outside the scene
        internal bool keepOnLoad;    // DontDestroyOnLoad on this root

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            objectName = name;
            transform = new Transform();
            register(transform);
            Engine.objects.Add(this);
        }

        public override string name { get => objectName; set => objectName = value; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null ? !prefab : transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        internal bool inScene => !transform.root.gameObject.prefab;
        internal bool isLiveActive => !destroyed && activeInHierarchy;   // prefabs are never active in hierarchy

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            changeHierarchy(this, () => activeSelf = value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Attaches a new component; a MonoBehaviour on an active object gets Awake at once.</summary>
        public Component AddComponent(Type type)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == typeof(Transform)) return transform;
            Component c = addComponent(type);
            if (c is MonoBehaviour mb && isLiveActive) mb.doAwake();
            return c;
        }

        internal Component addComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            register(c);
            return c;
        }

        void register(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>This object's components, then those of its active descendants, depth-first in sibling order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            collect(this, result);
            return result.ToArray();
        }

        static void collect<T>(GameObject go, List<T> result)
        {
            result.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf) collect(child.gameObject, result);
        }

        /// <summary>First active in-scene object of that name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.isLiveActive && g.name == name);

        /// <summary>
        /// A tag that no active object carries gives an empty array here, also when the tag is not
        /// defined at all, whereas Unity throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.isLiveActive && g.tag == tag).ToArray();

        internal List<GameObject> subtree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            return list;
        }

        /// <summary>Runs a change (activation, parenting) and then Awake/OnEnable or OnDisable where an
        /// object of the subtree became active or inactive in the hierarchy; coroutines stop on deactivation.</summary>
        internal static void changeHierarchy(GameObject root, Action change)
        {
            List<GameObject> objs = root.subtree();
            bool[] was = objs.Select(g => g.isLiveActive).ToArray();
            change();
            for (int i = 0; i < objs.Count; i++)
            {
                GameObject g = objs[i];
                if (was[i] == g.isLiveActive) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (was[i])
                    {
                        if (mb.awoken && mb.enabledFlag) mb.call("OnDisable");
                    }
                    else if (g.isLiveActive)
                    {
                        if (!mb.awoken) mb.doAwake();
                        else if (mb.enabledFlag) mb.call("OnEnable");
                    }
                }
                if (was[i]) Engine.stopCoroutines(c => c.owner.gameObject == g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set { if (!(gameObject is null)) gameObject.name = value; } }
        public string tag { get => gameObject?.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>Setting it on an awake MonoBehaviour of an active object calls OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject.isLiveActive)
                    mb.call(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !(gameObject is null) && gameObject.isLiveActive;
    }
}
