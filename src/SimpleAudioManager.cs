/*
 * Plays audio clips loaded by path from Resources through this object's AudioSource, caching each
 * clip once loaded. While the can-play flag is off, Play and PlayOneShot return silently; Stop
 * still works.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleAudioManager : MonoBehaviour {

   Dictionary<string, AudioClip> cacheClip = new Dictionary<string, AudioClip>();
   bool _canPlay = true;

   #region Manager 

   static SimpleAudioManager _manager = null;

   public static SimpleAudioManager ShareManager {
      get {
         return _manager;
      }
   }

   void Awake() {
      _manager = this;
   }

   #endregion

   #region Start 

   void Start() {
      
   }

   #endregion

   public void SetCanPlay(bool canPlay) {
      _canPlay = canPlay;
   }

   public bool CanPlay() {
      return _canPlay;
   }

   public void Play(string path, bool isLoop = false) {
      if (!_canPlay) 
         return;

      // Play stops the current clip first; PlayOneShot does not, so one-shots overlap it.
      audio.Stop();
      AudioClip clip = null;
      if (cacheClip.ContainsKey(path)) {
         clip = cacheClip[path];
      }
      // Failed loads are not cached, so a missing path is reloaded and logged on every call.
      if (clip == null) {
         clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
         if (clip != null) {
            cacheClip.Add(path, clip);
         } else {
            Debug.LogError("> can load" + path);
         }
      }

      audio.clip = clip;
      audio.loop = isLoop;
      audio.Play();
   }

   public void PlayOneShot(string path) {
      if (!_canPlay) 
         return;
      
      AudioClip clip = null;
      if (cacheClip.ContainsKey(path)) {
         clip = cacheClip[path];
      }
      if (clip == null) {
         clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
         if (clip != null) {
            cacheClip.Add(path, clip);
         } else {
            Debug.LogError("> can load" + path);
         }
      }

      audio.PlayOneShot(clip);
   }

   public void Stop() {
      audio.Stop();
   }
}
