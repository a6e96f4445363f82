/*
 * Callbacks for scene load start and finish, plus a query for the loaded state.
 */
using UnityEngine;

public interface ISceneHandler {
	void loadSceneStart ();
	void loadSceneFinished ();
	bool sceneIsLoaded ();
}
