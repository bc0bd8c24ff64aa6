using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;
using Xunit;

// The engine and the game's managers are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests that run the game's code on the engine stand-in: each test starts from an
    /// empty scene, with no game timers or destroyed objects in the game's statics and its own
    /// persistent data folder (the clock runs on).
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            ForgetLastScene();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Destroys the last scene, and what the game's statics kept of it: as a new process.
        /// </summary>
        protected static void ForgetLastScene()
        {
            EngineLoop.Reset();
            ForgetDestroyedHandlers();
            ForgetDestroyedObjects();
            ForgetTimers();
        }

        /// <summary>
        /// The game's static events outlive the scene that a test destroys: the handlers of its
        /// objects (directly or through a closure) go, as they go with the process of a new start.
        /// </summary>
        private static void ForgetDestroyedHandlers()
        {
            foreach (FieldInfo field in GameStatics(typeof(Delegate).IsAssignableFrom))
            {
                Delegate handlers = (Delegate)field.GetValue(null);
                if (handlers == null)
                {
                    continue;
                }
                Delegate kept = null;
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    if (!OfTheScene(handler.Target))
                    {
                        kept = Delegate.Combine(kept, handler);
                    }
                }
                field.SetValue(null, kept);
            }
        }

        /// <summary>
        /// The game's static fields and collections outlive the scene as well: the destroyed objects
        /// that they hold (an earlier start's map objects, dialogs, markers) go, and so do the arrays
        /// sized by an earlier map (its tiles), as they go with the process of a new start.
        /// </summary>
        private static void ForgetDestroyedObjects()
        {
            foreach (FieldInfo field in GameStatics(HoldsObjects))
            {
                object value = field.GetValue(null);
                if ((value is Array || Destroyed(value)) && !field.IsInitOnly)
                {
                    field.SetValue(null, null);
                }
                else if (value is IDictionary dictionary)
                {
                    List<object> keys = new List<object>();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        if (Destroyed(entry.Key) || Destroyed(entry.Value))
                        {
                            keys.Add(entry.Key);
                        }
                    }
                    keys.ForEach(dictionary.Remove);
                }
                else if (value is IEnumerable items)
                {
                    // A list or a set: its Remove of one item.
                    MethodInfo remove = value.GetType().GetMethod("Remove", value.GetType().GetGenericArguments());
                    List<object> destroyed = new List<object>();
                    foreach (object item in items)
                    {
                        if (Destroyed(item))
                        {
                            destroyed.Add(item);
                        }
                    }
                    destroyed.ForEach(item => remove.Invoke(value, new[] { item }));
                }
            }
        }

        /// <summary>The static fields of the game's and the plug-ins' types whose type passes the test.</summary>
        private static IEnumerable<FieldInfo> GameStatics(Predicate<Type> fieldType)
        {
            foreach (Assembly assembly in new[] { typeof(GameManager).Assembly, typeof(EasyTouch).Assembly })
            {
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (!type.ContainsGenericParameters && !field.IsLiteral && fieldType(field.FieldType))
                        {
                            yield return field;
                        }
                    }
                }
            }
        }

        /// <summary>An engine object type, or a collection or array of them (or of collections of them).</summary>
        private static bool HoldsObjects(Type type)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return HoldsObjects(type.GetElementType());
            }
            return typeof(IEnumerable).IsAssignableFrom(type) && Array.Exists(type.GetGenericArguments(), HoldsObjects);
        }

        private static bool Destroyed(object value)
        {
            return value is UnityEngine.Object unityObject && unityObject == null;
        }

        /// <summary>
        /// The game's timers are static as well: those of the last scene go, as they go with the
        /// process of a new start.
        /// </summary>
        private static void ForgetTimers()
        {
            ((IList)typeof(Timer).GetField("timers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        private static bool OfTheScene(object target)
        {
            if (target is UnityEngine.Object)
            {
                return true;
            }
            if (target == null || !target.GetType().Name.Contains("<"))
            {
                return false;
            }
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (OfTheScene(field.GetValue(target)))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The exceptions that the engine logs from the log's making to its disposal, each as its
    /// message and stack trace.
    /// </summary>
    public sealed class ExceptionLog : List<string>, IDisposable
    {
        public ExceptionLog()
        {
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                Add(condition + Environment.NewLine + stackTrace);
            }
        }
    }
}
