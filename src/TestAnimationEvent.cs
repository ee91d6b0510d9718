/*
 * Loops the "zou" clip and adds an event 0.1 seconds into it that calls PlayWalkSound, which plays
 * the first walk sound on each pass.
 */
using UnityEngine;

public class TestAnimationEvent : MonoBehaviour {
  void Start() {
    animation["zou"].wrapMode = WrapMode.Loop;
    AnimationEvent animEvent = new AnimationEvent();
    animEvent.functionName = "PlayWalkSound";
    animEvent.time = 0.1f;
    AnimationClip clip = animation.GetClip("zou");
    clip.AddEvent(animEvent);
    GameData.SetSound(1f);
    animation.Play("zou");
  }

  void PlayWalkSound() {
    AudioManager.Instance.PlaySound(AudioManager.WALK[0]);
  }
}
