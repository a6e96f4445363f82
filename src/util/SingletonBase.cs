/*
 * Builds a single T through a possibly non-public constructor for the static Instance.
 */
namespace Util.util {
	public abstract class SingletonBase<T> where T : class {
		public static T Instance { get; } = CreateInstanceOfT();

		private static T CreateInstanceOfT() {
			return System.Activator.CreateInstance(typeof(T), true) as T;
		}

		protected SingletonBase() { }
	}
}
