using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Small helpers that set up objects the way a scene file would hold them.
    /// </summary>
    public static class Build
    {
        /// <summary>A new object under parent; components are added after parenting, so nothing wakes early.</summary>
        public static GameObject Go(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>A UI object: its transform is a RectTransform.</summary>
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>A blank placeholder sprite.</summary>
        public static Sprite Art(string name)
        {
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
        }

        public static T Add<T>(this GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// <summary>Sets a serialized field (public or private, declared on the type or a base type).</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            Field(target.GetType(), field).SetValue(target, value);
            return target;
        }

        public static void SetStatic(Type type, string field, object value)
        {
            Field(type, field).SetValue(null, value);
        }

        public static object Get(this object target, string field)
        {
            return Field(target.GetType(), field).GetValue(target);
        }

        static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        public static GameObject At(this GameObject go, float x, float y, float z = 0)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>A blank placeholder for art: a box with a renderer and a plain material.</summary>
        public static MeshRenderer Box(string name, Transform parent, Vector3 pos, Vector3 size, Color color, bool collider = true)
        {
            var go = Go(name, parent).At(pos.x, pos.y, pos.z);
            var r = go.Add<MeshRenderer>();
            r.sharedMaterial = new Material(Shader.Find("Standard")) { name = name, color = color };
            if (collider)
            {
                go.Add<BoxCollider>().size = size;
            }
            return r;
        }
    }
}
