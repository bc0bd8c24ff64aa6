// Part of the engine stand-in: prefabs, read from the game's small JSON prefab files into assets kept out of the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// A prefab file: {"name", "active", "tag", "components": {"Type": {"member": value}}, "children": [...]};
    /// a child's name may be a path ("bg/topbar/closeButton"), whose steps are made as needed, and a
    /// child {"prefab": path, "name", "active"} is that prefab's copy, nested.
    /// A reference member takes a Resources path (another prefab, or art: a blank placeholder) or
    /// "#child/path" under its own object. A serialized reference field of a game component that the
    /// file leaves unset is the prefab's own view: the component of that type on the object or an
    /// ancestor, else a child named after the field holding one (a GameObject field: an empty
    /// child), filled by the same rule; engine components are leaves. A field set to null stays empty.
    /// </summary>
    internal static class Prefabs
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>The prefab asset at that file, read once.</summary>
        internal static GameObject Load(string file)
        {
            GameObject asset;
            if (s_Loaded.TryGetValue(file, out asset))
            {
                return asset;
            }
            var set = new List<KeyValuePair<Component, JsonElement>>();
            asset = Build(Read(file), null, set);
            s_Loaded[file] = asset;
            var explicitFields = new HashSet<(Component, string)>();
            foreach (var pair in set)
            {
                foreach (JsonProperty member in pair.Value.EnumerateObject())
                {
                    SetMember(pair.Key, member.Name, member.Value, pair.Key.gameObject);
                    explicitFields.Add((pair.Key, member.Name));
                }
            }
            var queue = new Queue<Component>();
            foreach (GameObject go in asset.Hierarchy())
            {
                foreach (Component component in go.m_Components)
                {
                    queue.Enqueue(component);
                }
            }
            while (queue.Count > 0)
            {
                FillView(queue.Dequeue(), explicitFields, queue);
            }
            return asset;
        }

        internal static void Forget()
        {
            s_Loaded.Clear();
        }

        private static JsonElement Read(string file)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                return document.RootElement.Clone();
            }
        }

        private static GameObject Build(JsonElement node, Transform parent, List<KeyValuePair<Component, JsonElement>> set)
        {
            JsonElement value;
            if (node.TryGetProperty("prefab", out value))
            {
                GameObject nested = Build(Read(Resources.FindPrefab(value.GetString())), parent, set);
                if (node.TryGetProperty("name", out value))
                {
                    nested.name = value.GetString();
                }
                if (node.TryGetProperty("active", out value))
                {
                    nested.m_ActiveSelf = value.GetBoolean();
                }
                return nested;
            }
            string name = node.TryGetProperty("name", out value) ? value.GetString() : "GameObject";
            string[] path = name.Split('/');
            for (int i = 0; i < path.Length - 1; i++)
            {
                Transform step = parent.Find(path[i]);
                parent = step != null ? step : GameObject.CreateAsset(path[i], parent).transform;
            }
            Transform existing = parent == null ? null : parent.Find(path[path.Length - 1]);
            GameObject go = existing != null ? existing.gameObject : GameObject.CreateAsset(path[path.Length - 1], parent);
            if (node.TryGetProperty("active", out value))
            {
                go.m_ActiveSelf = value.GetBoolean();
            }
            if (node.TryGetProperty("tag", out value))
            {
                go.tag = value.GetString();
            }
            if (node.TryGetProperty("components", out value))
            {
                foreach (JsonProperty component in value.EnumerateObject())
                {
                    Type type = FindType(component.Name);
                    Component added = go.GetComponent(type) ?? go.AddComponent(type, false);
                    set.Add(new KeyValuePair<Component, JsonElement>(added, component.Value));
                }
            }
            if (node.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    Build(child, go.transform, set);
                }
            }
            return go;
        }

        /// <summary>The rule of the prefab's own view, for a game component's unset reference fields.</summary>
        private static void FillView(Component component, HashSet<(Component, string)> explicitFields, Queue<Component> queue)
        {
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    Type type = field.FieldType;
                    bool reference = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                        && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour));
                    if (!reference || !SerializedFields.IsSerialized(field) || field.IsDefined(typeof(HideInInspector), true)
                        || explicitFields.Contains((component, field.Name)) || (Object)field.GetValue(component) != null)
                    {
                        continue;
                    }
                    field.SetValue(component, OwnView(component.gameObject, field.Name, type, queue));
                }
            }
        }

        private static Object OwnView(GameObject go, string fieldName, Type type, Queue<Component> queue)
        {
            if (type != typeof(GameObject))
            {
                for (Transform t = go.transform; t != null; t = t.m_Parent)
                {
                    Component found = t.m_GameObject.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            Transform named = go.transform.Find(fieldName);
            GameObject child = named != null ? named.gameObject : GameObject.CreateAsset(fieldName, go.transform);
            if (type == typeof(GameObject))
            {
                return child;
            }
            Component component = child.GetComponent(type);
            if (component == null)
            {
                int before = child.m_Components.Count;
                component = child.AddComponent(type, false);
                for (int i = before; i < child.m_Components.Count; i++)
                {
                    queue.Enqueue(child.m_Components[i]);
                }
            }
            return component;
        }

        private static void SetMember(object target, string name, JsonElement value, GameObject context)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType, field.GetValue(target), context));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(value, property.PropertyType, property.GetValue(target), context));
                    return;
                }
            }
            throw new ArgumentException("A prefab sets " + name + ", which " + target.GetType().Name + " does not have.");
        }

        private static object Convert(JsonElement value, Type type, object current, GameObject context)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = value.GetString();
                if (!path.StartsWith("#"))
                {
                    return Resources.Load(path, type);
                }
                Transform found = context.transform.Find(path.Substring(1));
                if (found == null)
                {
                    throw new ArgumentException("A prefab refers to " + path + ", which " + context.name + " does not hold.");
                }
                return type == typeof(GameObject) ? found.gameObject : (object)found.gameObject.GetComponent(type);
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString(), true) : Enum.ToObject(type, value.GetInt32());
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False ? (object)value.GetBoolean() : value.GetDouble(), type);
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                var n = new List<float>();
                foreach (JsonElement item in value.EnumerateArray())
                {
                    n.Add(item.GetSingle());
                }
                if (type == typeof(Vector2))
                {
                    return new Vector2(n[0], n[1]);
                }
                return type == typeof(Vector3) ? (object)new Vector3(n[0], n[1], n[2]) : new Color(n[0], n[1], n[2], n.Count > 3 ? n[3] : 1f);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in value.EnumerateArray())
                {
                    list.Add(Convert(item, element, null, context));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            object instance = current ?? Activator.CreateInstance(type, true);
            SerializedFields.ApplyDefaults(instance);
            foreach (JsonProperty member in value.EnumerateObject())
            {
                SetMember(instance, member.Name, member.Value, context);
            }
            return instance;
        }

        private static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && (type.FullName == name || type.Name == name) && typeof(Component).IsAssignableFrom(type))
                    {
                        s_Types[name] = type;
                        return type;
                    }
                }
            }
            throw new ArgumentException("A prefab names the component " + name + ", which no assembly holds.");
        }
    }
}
