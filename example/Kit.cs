// The host's part: small helpers to build scene objects the way the Unity editor would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static class Kit
    {
        // A new object under a parent (or a root), optionally inactive.
        public static GameObject Obj(string name, Transform parent = null, bool active = true, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(Transform parent, string name, bool active = true) where T : Component =>
            Obj(name, parent, active, typeof(T)).GetComponent<T>();

        // Fills every empty reference field with a child object named after the field that holds the field's type,
        // as an editor would; the new children's own scripts are wired the same way. Arrays are set by hand.
        public static void Wire(Component c, int depth = 0)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                object value = Make(f.FieldType, f.Name, c.transform, depth);
                if (value != null) f.SetValue(c, value);
            }
        }

        static object Make(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(GameObject)) return Obj(name, parent);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Obj(name, parent).transform;
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var child = Obj(name, parent, false);
                var comp = child.AddComponent(type);
                if (depth < 3 && comp is MonoBehaviour) Wire(comp, depth + 1);
                child.SetActive(true);
                return comp;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(Type.EmptyTypes) != null && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsArray && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly)
                        yield return f;
        }

        public static GameObject Find(string name) =>
            Host.AllObjects().Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
    }
}
