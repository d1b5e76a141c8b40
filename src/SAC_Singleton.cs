using UnityEngine;

/// <inheritdoc cref="MonoBehaviour" />
/// <summary>
/// Basic Singleton Class
/// </summary>
/// <typeparam name="T">Singleton class type</typeparam>
public abstract class SAC_Singleton<T> : EventDispatcher where T : MonoBehaviour {
		//Generic singleton class instance
		private static T _instance;

		/// <inheritdoc />
		/// <summary>
		/// Protected default constructor :)
		/// </summary>
		protected SAC_Singleton() {
		}

		/// <summary>
		/// Gets singleton class instance.
		/// </summary>
		public static T instance {
				get {
						// Looks for an existing component in the scene first. Only when none is
						// found does it create a GameObject named after the type.
						if(_instance == null) {
								_instance = FindObjectOfType(typeof(T)) as T;
								if(_instance == null) {
										_instance = new GameObject().AddComponent<T>();
										_instance.gameObject.name = _instance.GetType().Name;
								}
						}
						return _instance;
				}
		}

		/// <summary>
		/// Reads the cached field only, so it never creates an instance. Unity's null check also
		/// treats a destroyed object as null.
		/// </summary>
		public static bool IsDestroyed {
				get {
						if(_instance == null)
								return true;
						return false;
				}
		}
}
