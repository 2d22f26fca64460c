// Stand-in for Unity's Instantiate cloning (UnityEngine, internal): copies a hierarchy and its serialized fields, remapping references into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Stubs = typeof(Object).Assembly;

        sealed class Ctx
        {
            public readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        public static Object Clone(Object original, Transform parent)
        {
            var ctx = new Ctx();
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, ctx, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            var root = CloneObject(srcGo, null, ctx, pairs);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, ctx, 0);
            root.name = srcGo.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            else root.transform.localPosition = srcGo.transform.position;
            root.activeSelfValue = srcGo.activeSelfValue;
            Engine.Refresh(root);
            return (Object)ctx.map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Ctx ctx, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, parent != null && src.activeSelfValue) { tag = src.tag };
            ctx.map[src] = go;
            RectTransform st = (RectTransform)src.transform, dt = (RectTransform)go.transform;
            ctx.map[st] = dt;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localEulerAngles = st.localEulerAngles; dt.sizeDelta = st.sizeDelta;
            if (parent != null) { dt.parentRef = parent; parent.children.Add(dt); }
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var d = go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)d).enabledSelf = b.enabledSelf;
                ctx.map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children) CloneObject(child.gameObject, dt, ctx, pairs);
            return go;
        }

        static bool EngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        /// <summary>Unity-like copy: game types copy their serialized fields, engine stand-in types all their fields.</summary>
        static void CopyFields(object src, object dst, Ctx ctx, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType) && !EngineBase(t); t = t.BaseType)
            {
                bool stub = t.Assembly == Stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    if (TryCopy(f.GetValue(src), ctx, depth, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool UnityStub(Type t) => t.Assembly == Stubs && t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));

        static bool GameSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != Stubs && !t.IsAbstract
            && !(t.Namespace ?? "").StartsWith("System") && t.Assembly != typeof(object).Assembly;

        /// <summary>What Unity would serialize in a game script's field.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || UnityStub(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null) return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
            return GameSerializable(t);
        }

        static bool TryCopy(object v, Ctx ctx, int depth, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (ctx.map.TryGetValue(o, out var m)) result = m; return true; }
            if (v is Delegate d) { result = Rebind(d, ctx); return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(object).Assembly && t.IsValueType) return true;
            if (depth > 10) return false;
            if (t.IsValueType)
            {
                if (t.Assembly == Stubs) return true;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, box, ctx, depth + 1);
                result = box;
                return true;
            }
            if (ctx.map.TryGetValue(v, out var done)) { result = done; return true; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                ctx.map[v] = na;
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), ctx, depth + 1, out var x)) na.SetValue(x, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                ctx.map[v] = nl;
                foreach (var item in (IList)v) nl.Add(TryCopy(item, ctx, depth + 1, out var x) ? x : null);
                result = nl;
                return true;
            }
            if (!UnityStub(t) && !GameSerializable(t)) return true;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            ctx.map[v] = copy;
            CopyFields(v, copy, ctx, depth + 1);
            result = copy;
            return true;
        }

        /// <summary>Delegates aimed at an object of the cloned hierarchy are re-aimed at its clone.</summary>
        static Delegate Rebind(Delegate d, Ctx ctx)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (part.Target is Object o && ctx.map.TryGetValue(o, out var m))
                    p = Delegate.CreateDelegate(part.GetType(), m, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
