using UnityEngine;

/// <summary>
///   Holds the state of a volume fade.
/// </summary>
internal struct FadeData
{
  /// <summary>
  /// As a struct, each copy keeps its own fade progress apart from the original.
  /// </summary>
  public bool fadeInProgress;

  public bool fadeTypeIsFadeIn;

  public float initialVolume;

  public float previousTargetVolume;

  public float targetVolume;

  public float fadeDurationInFrames;

  public float fadeTimer;
}
