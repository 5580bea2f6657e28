// Stand-in for Unity's Input, with Touch, TouchPhase and KeyCode: there is no screen or keyboard
// here, so there are no touches and no key is ever down.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
#pragma warning disable CS0649 // There are no touches here to fill them in.
		private int m_FingerId;
		private Vector2 m_Position;
		private TouchPhase m_Phase;
#pragma warning restore CS0649

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public static class Input
	{
		private static bool s_bMultiTouchEnabled = true;

		public static bool multiTouchEnabled
		{
			get { return s_bMultiTouchEnabled; }
			set { s_bMultiTouchEnabled = value; }
		}

		public static int touchCount { get { return 0; } }

		/// There are no touches, so every index is out of range, as Unity reports it.
		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
