// Stand-in for the engine itself: the lifecycle messages, cloning, the frame loop and the scene
// placeholders. Engine's public members are stand-in calls of their own, for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// While above zero (a scene being built, a clone being made), nothing wakes.
        /// </summary>
        static int asleep;
        static int frame;

        // ---- Lifecycle

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m;
            var key = (mb.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var candidate in t.GetMethods(Fields))
                    {
                        if (candidate.Name == name && candidate.GetParameters().Length == args.Length)
                            m = candidate;
                    }
                }
                methods[key] = m;
            }
            if (m == null)
                return;
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception leaves Engine and stops the rest of the frame. The engine
                // instead logs an exception thrown by a message and goes on with the other
                // scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (asleep > 0 || mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enableCalled)
                return;
            mb.enableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled && mb.awoken)
                Wake(mb);
            else if (!mb.enabled)
                Sleep(mb);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.activeInHierarchy != was)
                Propagate(go);
        }

        static void Propagate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (go.activeInHierarchy)
                        Wake(mb);
                    else
                        Sleep(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject);
            }
        }

        // ---- Cloning (Object.Instantiate)

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A cloned asset such as a ScriptableObject gets no Awake or OnEnable here, though
                // the engine sends both when one is instantiated.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            asleep++;
            GameObject root = CopyTree(source, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.SetParent(parent, false);
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            asleep--;
            if (root.activeInHierarchy)
                Propagate(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.isActive = source.isActive;
            map[source] = go;
            map[source.transform] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
                map[source.components[i]] = go.Attach((Component)Activator.CreateInstance(source.components[i].GetType(), true));
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    object value;
                    if (Serialized(f) && TryCopy(f.GetValue(source), map, out value))
                        f.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// References inside the clone point at the clones; arrays, lists and [Serializable]
        /// values are copied deeply; other objects are not serialized, so they are left alone.
        /// </summary>
        static bool TryCopy(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            // A null [Serializable] class field stays null in the clone here; the engine's
            // serializer gives such a field a fresh instance instead.
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            if (value is Object)
            {
                object mapped;
                if (map.TryGetValue(value, out mapped))
                    result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    TryCopy(array.GetValue(i), map, out element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    object element;
                    TryCopy(item, map, out element);
                    copy.Add(element);
                }
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(value, result, map);
                return true;
            }
            return false;
        }

        // ---- Destruction

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            foreach (var child in go.transform.children.ToArray())
                DestroyNow(child.gameObject);
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        // ---- Stand-in calls for the host and tests

        /// <summary>
        /// Destroys everything and starts time again, so that a fresh scene can be built. The
        /// saved preferences are read again from their file, as at a relaunch.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            DG.Tweening.DOTween.KillAll();
            asleep = 0;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.tapped = false;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Objects made until EndScene wake together, as a loaded scene does: Awake then OnEnable,
        /// in creation order.
        /// </summary>
        public static void BeginScene()
        {
            asleep++;
        }

        public static void EndScene()
        {
            asleep--;
            foreach (var go in gameObjects.ToArray())
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                        Wake(mb);
                }
            }
        }

        /// <summary>
        /// Makes a game object an asset: it and its children never wake, update or show up in
        /// searches, and Instantiate makes live copies of it.
        /// </summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.isPrefab = true;
        }

        /// <summary>
        /// Gives every null field of the component's references object (and of the [Serializable]
        /// objects and arrays inside it) a blank placeholder named after the field, as a scene
        /// would hold one.
        /// </summary>
        public static void Fill(Component c)
        {
            FieldInfo f = c.GetType().GetField("references", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null)
                return;
            if (f.GetValue(c) == null)
                f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
            Fill(f.GetValue(c), c.gameObject);
        }

        public static void Fill(object target, GameObject owner)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Serialized(f))
                        continue;
                    object value = f.GetValue(target);
                    if (value is Object o ? (bool)o : value != null)
                    {
                        if (value is Array array)
                        {
                            foreach (var item in array)
                            {
                                if (IsSerializableClass(item))
                                    Fill(item, owner);
                            }
                        }
                        else if (IsSerializableClass(value))
                            Fill(value, owner);
                        continue;
                    }
                    value = Placeholder(f.FieldType, f.Name, owner);
                    if (value != null)
                        f.SetValue(target, value);
                }
            }
        }

        static bool IsSerializableClass(object value)
        {
            return value != null && !(value is Object) && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false);
        }

        static object Placeholder(Type type, string name, GameObject owner)
        {
            if (type.IsAbstract || type == typeof(string))
                return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                    return go;
                if (typeof(Transform).IsAssignableFrom(type))
                    return go.transform;
                Component c = go.AddComponent(type);
                Fill(c);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object value = Activator.CreateInstance(type, true);
                Fill(value, owner);
                return value;
            }
            return null;
        }

        /// <summary>
        /// A tap on the play field, seen by Input during the next frame.
        /// </summary>
        public static void Tap()
        {
            Input.tapped = true;
        }

        /// <summary>
        /// The active components of that type in the scene, in creation order.
        /// </summary>
        public static List<T> FindAll<T>()
        {
            var found = new List<T>();
            foreach (var go in gameObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var c in go.components)
                {
                    if (c is T t)
                        found.Add(t);
                }
            }
            return found;
        }

        /// <summary>
        /// One frame: time advances; what is new starts; bodies move; Update; coroutines;
        /// tweens; then what was destroyed goes.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            // No cap applies to the step here, whereas the engine limits deltaTime to
            // Time.maximumDeltaTime.
            Time.time += Time.deltaTime;
            foreach (var mb in behaviours.ToArray())
            {
                if (Live(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // Bodies move once per frame by the variable delta time, not in fixed steps as the
            // engine's physics does, and no FixedUpdate message is sent.
            foreach (var body in FindAll<Rigidbody2D>())
                body.Simulate(Time.deltaTime);
            foreach (var mb in behaviours.ToArray())
            {
                // Only Update is sent here; the engine also sends LateUpdate after every Update,
                // which no script receives in this stub.
                if (Live(mb) && mb.started)
                    Call(mb, "Update");
            }
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(co);
                else if (co.steppedFrame < frame && Time.time >= co.resumeTime)
                    Step(co);
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var go in queue)
                    DestroyNow(go);
            }
            Input.tapped = false;
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void Step(Coroutine co)
        {
            co.steppedFrame = frame;
            if (!co.routine.MoveNext())
            {
                coroutines.Remove(co);
                return;
            }
            // Only WaitForSeconds delays a step. Any other yielded value, including a nested
            // IEnumerator, a Coroutine or WaitForEndOfFrame, sets resumeTime to 0 and so waits
            // just one frame. The engine instead runs a nested routine to its end, or waits for
            // the other coroutine or the named event.
            var wait = co.routine.Current as WaitForSeconds;
            co.resumeTime = wait != null ? Time.time + wait.seconds : 0f;
        }
    }
}
