using UnityEngine;
using System;

// A wrapper for Unity's Debug class to allow selectively ignoring warnings and errors

public class ELREBEXDebug {

	/// <summary>
	/// Every overload has an empty body, so anything passed to this class is discarded and never
	/// reaches Debug.
	/// </summary>
	public static void vLog(object szMessage) {
	}

	public static void vLog(object szMessage, UnityEngine.Object poContext) {
	}

	public static void vLogWarning(object szMessage) {
	}

	public static void vLogWarning(object szMessage, UnityEngine.Object poContext) {
	}

	public static void vLogError(object szMessage) {
	}

	public static void vLogError(object szMessage, UnityEngine.Object poContext) {
	}

	public static void vLogException(Exception poException) {
	}

	public static void vLogException(Exception poException, UnityEngine.Object poContext) {
	}
}
