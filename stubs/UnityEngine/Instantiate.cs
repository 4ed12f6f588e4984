// Stand-in for UnityEngine.Object.Instantiate's cloning (Unity engine): copies a GameObject hierarchy with its components' serialized fields, repointing references inside it at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = Shell(srcGo, map, sources);
            foreach (Component src in sources)
                CopyFields(src, (Component)map[src], map);
            root.name = srcGo.name + "(Clone)";

            Transform t = root.m_Transform, st = srcGo.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (pose != null)
            {
                t.position = pose.Item1;
                t.rotation = pose.Item2;
            }
            else if (parent == null || worldSpace)
            {
                t.position = st.position;
                t.rotation = st.rotation;
                if (parent != null)
                {
                    Vector3 s = st.lossyScale, ps = parent.lossyScale;
                    t.m_LocalScale = new Vector3(ps.x == 0f ? 0f : s.x / ps.x, ps.y == 0f ? 0f : s.y / ps.y, ps.z == 0f ? 0f : s.z / ps.z);
                }
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return map[original];
        }

        // The clone's objects without callbacks: GameObjects, transforms (local state) and components, in order.
        static GameObject Shell(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src.name, src.m_Transform is RectTransform, src.m_ActiveSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            src.m_Transform.CopyLocal(go.m_Transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Engine.CreateComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = Shell(child.m_GameObject, map, sources);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        internal static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        // Engine-side classes (this assembly): every field; game classes: Unity's serialized fields.
        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        internal static IEnumerable<FieldInfo> AllFields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    yield return f;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (NotSerialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!IsEngineType(t) && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = CloneValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the clone here. Unity's serializer instead gives a null field
            // of a [Serializable] class type a new default instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (v is UnityEventBase ev) return ev.CloneWithRemap(x => x != null && map.TryGetValue(x, out Object m) ? m : x);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is IDictionary || v is Delegate) return Skip;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CloneValue(a.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CloneValue(item, map, depth + 1);
                    copy.Add(e == Skip ? null : e);
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t) && !t.IsValueType)
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) ctor.Invoke(copy, null);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // Any other object, such as an instance of a class without [Serializable], is shared
            // with the original in this stub. In Unity such a field is not copied at all, so it
            // keeps the clone's own value.
            return v;
        }
    }
}
