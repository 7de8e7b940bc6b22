/*
 * Holds a list of entities and steps them as a group.
 */
using UnityEngine;
using System.Collections.Generic;

public class deEngine : MonoBehaviour
{
	private List<deEntity> sceneList = new List<deEntity>();

	public void AddChild(deEntity ett)
	{
		sceneList.Add(ett);
	}

	public void RemoveChild(deEntity ett)
	{
		sceneList.Remove(ett);
	}

	public void ClearChild()
	{
		for(int i = sceneList.Count;i-->0;)
		{
			// Setting game to null makes each entity destroy or recycle its object.
			sceneList[i].game = null;
		}
		sceneList.Clear();
	}

	public void Step()
	{
		// Walks backwards so an entity that removes itself during step does not cause the next one
		// to be skipped.
		for(int i = sceneList.Count;i-->0;)
		{
			sceneList[i].step();
		}
	}
}
