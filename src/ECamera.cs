/*
 * Serializable pair of a camera and a flag marking it as a GUI camera.
 */
using UnityEngine;

[System.Serializable]
public class ECamera
{
	public ECamera(Camera cam, bool gui){
		camera = cam;
		guiCamera = gui;
	}

	public Camera camera;
	public bool guiCamera;
}
