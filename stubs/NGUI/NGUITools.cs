// Stand-in for NGUI's NGUITools: the helpers the game calls. AddChild makes (or copies) an object
// under a parent, with the parent's layer and a reset local transform; SetActive, Destroy and
// DestroyImmediate go to Unity; FindInParents looks up the hierarchy; RandomRange includes both
// ends; PlaySound has no sound to play, but hands the clip to an AudioSource and returns it.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	private static AudioSource s_SoundSource;

	/// Volume of the sounds PlaySound plays; at (nearly) 0 nothing is played.
	public static float soundVolume = 1f;

	/// Plays the clip at full volume; returns the source it plays on, or null.
	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f);
	}

	/// Not in NGUI, but called by the game (RejuvDialog): plays the clip at full volume, the flag
	/// saying whether it should play while the audio listener is paused.
	public static AudioSource PlaySound(AudioClip clip, bool ignoreListenerPause)
	{
		AudioSource source = PlaySound(clip, 1f);
		if (source != null)
			source.ignoreListenerPause = ignoreListenerPause;
		return source;
	}

	/// Plays the clip at the given volume; returns the source it plays on, or null when there is
	/// no clip or the volume is off.
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
			return null;
		if (s_SoundSource == null)
		{
			GameObject go = new GameObject("_NGUITools Sound");
			Object.DontDestroyOnLoad(go);
			s_SoundSource = go.AddComponent<AudioSource>();
		}
		s_SoundSource.ignoreListenerPause = false;
		s_SoundSource.PlayOneShot(clip, volume);
		return s_SoundSource;
	}

	/// Inclusive of both ends, unlike Random.Range for integers.
	public static int RandomRange(int min, int max)
	{
		if (min == max)
			return min;
		return Random.Range(min, max + 1);
	}

	/// A new empty object under the parent.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		vAttach(parent, go);
		return go;
	}

	/// A copy of the prefab under the parent (an empty object when there is no prefab).
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject();
		vAttach(parent, go);
		return go;
	}

	private static void vAttach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	/// Destroys at the end of the frame, as Object.Destroy does.
	public static void Destroy(Object obj)
	{
		if (obj != null)
			Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
			Object.DestroyImmediate(obj);
	}

	/// The first component of type T on the object or above it, or null.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	/// The children a grid or table lays out: the active ones only when hideInactive, sorted by
	/// name when sorted.
	internal static List<Transform> lstLaidOutChildren(Transform t, bool hideInactive, bool sorted)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child != null && (!hideInactive || child.gameObject.activeSelf))
				list.Add(child);
		}
		if (sorted)
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}
