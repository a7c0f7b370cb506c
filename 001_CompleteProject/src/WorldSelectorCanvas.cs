/*
 * Fills the world slots from a fixed list of five worlds, all active, and sets up the scroll snap;
 * a later Show only sets up the snap again. Slot i is paired with world i, so there must be no
 * more slots than the five entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldSelectorCanvas : MonoBehaviour,IMainManuCanvas {
    private MainMenuController mainMenuController;
	public UnityEngine.UI.Extensions.HorizontalScrollSnap horizontalScrollSnap;
	private bool listIsPopulated = false;
	public Transform contentPanel;
	public GameObject slot;

    private class FakeWorld {
        public string worldName;
        public bool isActive;
		public int worldIndex;

		public FakeWorld (string worldName, bool isActive, int worldIndex)
		{
			this.worldName = worldName;
			this.isActive = isActive;
			this.worldIndex = worldIndex;
		}
    }

    /// <summary>
    /// Each entry pairs a display name with a LevelConst world index, and WorldSelectorSlot passes
    /// that index on to the level selector.
    /// </summary>
    private static List<FakeWorld> fakeWorlds = new List<FakeWorld>(){
		new FakeWorld("Egipt",true,LevelConst.EGYTP_WORLD_INDEX),
		new FakeWorld("Pirates",true,LevelConst.PIRATES_WORLD_INDEX),
		new FakeWorld("China",true,LevelConst.CHINA_WORLD_INDEX),
		new FakeWorld("Prehistoric",true,LevelConst.PREHISTORIC_WORLD_INDEX),
		new FakeWorld("Present",true,LevelConst.PRESENT_WORLD_INDEX)
    };

	public List<WorldSelectorSlot> slots;

    public void Show(MainMenuController mainMenuController)
	{
        this.mainMenuController = mainMenuController;
		if (!listIsPopulated) {
			PopulateList ();
		} else {
			StartCoroutine (initSnap ());
		}
	}

    private void PopulateList(){
		for (int i = 0; i < slots.Count; i++) {
			WorldSelectorSlot worldSelectorSlot = slots[i];
			worldSelectorSlot.Init(mainMenuController,fakeWorlds[i].worldName,fakeWorlds[i].isActive, fakeWorlds[i].worldIndex);
		}

		listIsPopulated = true;
		StartCoroutine (initSnap ());
	}

	/// <summary>
	/// Waits for the end of the frame so the slots are laid out before the scroll snap is set up.
	/// </summary>
	IEnumerator initSnap ()
	{
		yield return new WaitForEndOfFrame ();
		horizontalScrollSnap.Init ();
	}

    public void Hide()
	{
	}

}
