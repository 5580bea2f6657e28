using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The game keeps its singletons in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// Each test starts as a new process of the game would: an empty world, the game's statics as a
	/// new process has them, the plug-ins reset, its own data folder, and a push server of its own.
	public abstract class World : IDisposable
	{
		/// The game's statics before any test ran, as a new process has them.
		private static readonly List<KeyValuePair<FieldInfo, object>> s_lstFreshStatics = lstTakeStatics();

		protected readonly string m_DataPath;
		protected readonly PushServer m_PushServer = new PushServer();

		protected World()
		{
			FrameLoop.Reset();
			vNewProcess();
			m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_DataPath);
			System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_DataPath);
			m_PushServer.Start();
		}

		public virtual void Dispose()
		{
			FrameLoop.Reset();
			m_PushServer.Stop();
			vNewProcess();
			try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
		}

		/// The first scene as the start builds it (host/Program.cs), without DeviceManager's genuine
		/// check and without BatsInit: fill gives the managers under PersistentObjects their
		/// inspector data, then Root_Startup and PersistentObjects wake together, and frames run
		/// until the save is loaded. The push manager posts to this test's push server.
		protected GameObject[] apoStartGame(Action<Transform> fill = null)
		{
			GameObject[] apoRoots = Program.apoBuildStartup(m_PushServer.RegisterURL, m_PushServer.SendURL);
			if (fill != null)
			{
				fill(apoRoots[1].transform);
			}
			Program.vWake(new[] { apoRoots[0], apoRoots[1] });
			Assert.True(FrameLoop.RunUntil(() => PersistentData.isLoaded, 60));
			return apoRoots;
		}

		/// The manager of this type under PersistentObjects (each sits on an object of its name).
		protected static T Manager<T>(Transform persistent) where T : Component
		{
			return persistent.Find(typeof(T).Name).GetComponent<T>();
		}

		// Scene objects, as a scene file holds them.

		protected static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		protected static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Child(name, parent).AddComponent<T>();
		}

		/// A scene's root, inactive until the scene wakes (SetActive(true)), as a scene load wakes it.
		protected static GameObject SceneRoot(string sceneName)
		{
			GameObject root = new GameObject("Root_" + sceneName);
			root.SetActive(false);
			root.AddComponent<RootManager>();
			return root;
		}

		/// A button whose click sends a message to the target, as its UIButtonMessage is set in the
		/// scene.
		protected static GameObject Button(string name, GameObject parent, GameObject target, string functionName)
		{
			GameObject button = Child(name, parent);
			button.AddComponent<BoxCollider>();
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = functionName;
			return button;
		}

		/// NGUI's click, as the UI camera sends it when the player taps the object.
		protected static void Click(GameObject go)
		{
			go.SendMessage("OnClick");
		}

		/// Clips for the object's Animation (added when it has none): art, so empty, of this length.
		protected static Animation AddClips(GameObject go, float length, params string[] clips)
		{
			Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			foreach (string clip in clips)
			{
				animation.AddClip(new AnimationClip { name = clip, length = length }, clip);
			}
			return animation;
		}

		/// Every static field of the game's classes (not the compiler's), read once: reading runs the
		/// classes' initializers, so the values are those a new process starts with.
		private static List<KeyValuePair<FieldInfo, object>> lstTakeStatics()
		{
			List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(PersistentData).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters || type.IsDefined(typeof(CompilerGeneratedAttribute), true))
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral && !field.IsDefined(typeof(CompilerGeneratedAttribute), true))
					{
						statics.Add(new KeyValuePair<FieldInfo, object>(field, oCopy(field.GetValue(null))));
					}
				}
			}
			return statics;
		}

		/// Arrays, lists and dictionaries are copied (their items are not), so a test's changes to
		/// them don't reach the fresh values.
		private static object oCopy(object value)
		{
			if (value is Array)
			{
				return ((Array)value).Clone();
			}
			if ((value is IList || value is IDictionary) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(value.GetType());
				vFill(copy, value);
				return copy;
			}
			return value;
		}

		private static void vFill(object target, object source)
		{
			if (target is IDictionary)
			{
				((IDictionary)target).Clear();
				foreach (DictionaryEntry entry in (IDictionary)source)
				{
					((IDictionary)target).Add(entry.Key, entry.Value);
				}
			}
			else if (target is Array)
			{
				Array.Copy((Array)source, (Array)target, ((Array)source).Length);
			}
			else
			{
				((IList)target).Clear();
				foreach (object item in (IList)source)
				{
					((IList)target).Add(item);
				}
			}
		}

		/// The game quits and starts again on this device: every object goes, and the game's
		/// statics are as a new process has them. What is on disk and the outside services' state
		/// (the plug-ins') stay.
		protected static void vRestart()
		{
			FrameLoop.Reset();
			vFreshStatics();
		}

		/// A new process on a new device: the game's statics fresh, the plug-in stand-ins reset.
		private static void vNewProcess()
		{
			vFreshStatics();
			GoogleIAB.vTestReset();
			PlayGameServices.vTestReset();
			FB.vTestReset();
			GCM.vTestReset();
			FlurryAgent.vTestReset();
			AdMob.vTestReset();
			Chartboost.vTestReset();
			EtceteraAndroid.cancelAllNotifications();
			EtceteraBinding.cancelAllLocalNotifications();
		}

		/// Puts the game's statics back as a new process has them (a read-only collection is
		/// refilled in place); the connection test looks this machine up, as the start has it (this
		/// machine's network is closed).
		private static void vFreshStatics()
		{
			foreach (KeyValuePair<FieldInfo, object> fresh in s_lstFreshStatics)
			{
				if (!fresh.Key.IsInitOnly)
				{
					fresh.Key.SetValue(null, oCopy(fresh.Value));
				}
				else if (fresh.Value is IList || fresh.Value is IDictionary)
				{
					vFill(fresh.Key.GetValue(null), fresh.Value);
				}
			}
			FacebookManager.m_szConnectionTestHost = "localhost";
		}
	}
}
