// Stand-in for UnityEngine.Object and ScriptableObject (== null for destroyed objects, Instantiate with the engine's copy rules, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal string objName;
        [NonSerialized] internal bool isDestroyed;
        [NonSerialized] readonly int instanceId = ++nextId;

        public string name
        {
            get => this is Component c ? c.go?.objName : objName;
            set { if (this is Component c) { if (c.go != null) c.go.objName = value; } else objName = value; }
        }
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && isDestroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.isDestroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(b, null)) return !Alive(a);
            if (ReferenceEquals(a, null)) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) Player.destroyQueue.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            // Moves the root of whatever hierarchy the target is in; Unity accepts only root
            // objects and logs a warning for a child.
            if (Alive(g)) g.transform.root.go.sceneHandle = Scenes.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { foreach (Object o in Find(type)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { List<T> l = new List<T>(); foreach (Object o in Find(typeof(T))) l.Add((T)o); return l.ToArray(); }
        static IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject g in Player.objects.ToArray())
            {
                if (g.isDestroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray()) if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static Object Instantiate(Object original) => Copier.Clone(original, null, false, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Copier.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copier.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Copier.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copier.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Copier.Clone(original, parent, false, (position, rotation));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objName = "";
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    // Copies objects with the engine's serialization rules (see the stand-in contract).
    static class Copier
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.objName = so.objName + "(Clone)";
                map[so] = copy;
                CopyFields(so, copy, map);
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
                return copy;
            }
            GameObject srcRoot = original as GameObject ?? ((Component)original).go;
            GameObject root = Build(srcRoot, map);
            root.objName = srcRoot.objName + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            Transform t = root.transform;
            if (place.HasValue)
            {
                if (parent != null) t.SetParentNoActivate(parent, false);
                t.position = place.Value.pos; t.rotation = place.Value.rot;
            }
            else if (parent != null) t.SetParentNoActivate(parent, worldStays);
            if (root.activeInHierarchy) GameObject.Activate(root);
            return map[original];
        }

        // Creates the GameObject tree with empty components; no messages yet.
        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.objName, src.transform is RectTransform);
            g.activeSelfField = src.activeSelfField; g.tagField = src.tagField;
            map[src] = g; map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = Build(child.go, map);
                cg.transform.parentField = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in Fields(t))
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out FieldInfo[] fs)) return fs;
                List<FieldInfo> l = new List<FieldInfo>();
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Serializable(f.FieldType)) l.Add(f);
                }
                return fieldCache[t] = l.ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType()) && !t.GetElementType().IsArray;
            // Nested collections pass here, so List<List<int>> and List<int[]> count as
            // serializable, although Unity serializes neither a list of lists nor a list of
            // arrays.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return JsonUtility.IsComposite(t);
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                Type et = vt.GetElementType();
                Array n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                return n;
            }
            if (v is IList list && vt.IsGenericType)
            {
                Type et = vt.GetGenericArguments()[0];
                IList n = (IList)Activator.CreateInstance(vt);
                foreach (object e in list) n.Add(CopyValue(e, et, map, depth + 1));
                return n;
            }
            if (vt.IsValueType && vt.Namespace == "UnityEngine") return v;
            object copy;
            try { copy = Activator.CreateInstance(vt, true); }
            catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
