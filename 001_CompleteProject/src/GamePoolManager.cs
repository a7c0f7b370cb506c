/*
 * Pre-creates 100 line renderers and 100 dot objects styled by the active pen, and hands them out
 * through GetLine and GetDot. Each handed-out object leaves its list, and a new one is created
 * when the list is empty. Both getters raise onGetLineEvent with the object they return. Start
 * must run before either getter, because both templates are built there.
 */
using Stores;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePoolManager : MonoBehaviour
{

    /// <summary>
    /// Template that AddLine clones; it sits under lineContainer but is never handed out.
    /// </summary>
    private FastLineRendererController fastLineBase;
    private GameObject dotBase;
    public Transform lineContainer;
    public Transform dotContainer;
    /// <summary>
    /// Starting count for both the line list and the dot list.
    /// </summary>
    private static int poolSize = 100;
    private static Vector3 dotScale = new Vector3(1, 1, 1);
    private PenBehavior penBehavior;
    private DataBank _dataBank;
    public Camera mainCamera;

    List<FastLineRendererController> lineList = new List<FastLineRendererController>();
    List<GameObject> dotList = new List<GameObject>();

    public event Action<GameObject> onGetLineEvent;

    void Start()
    {
        this._dataBank = UnityHelpers.MonoSingleton<ApplicationManager>.instance.DataBank;
        // Read before PrepareLines and PrepareDots, which both style their objects from it.
        penBehavior = DataBank.userModel.ActivePenModel.penBehavior;
        PrepareLines();
        PrepareDots();
    }

    void PrepareLines()
    {
        fastLineBase = Instantiate(Resources.Load("Prefabs/FastLineRendererGO", typeof(FastLineRendererController)) as FastLineRendererController);
		fastLineBase.Init(this.mainCamera, this.penBehavior);
		fastLineBase.transform.SetParent(lineContainer, true);

		for(int i=0;i<poolSize;i++){
			FastLineRendererController newLine = AddLine();
			lineList.Add(newLine);
		}
    }

    void PrepareDots()
    {
        // The dot prefab is chosen by the pen's dotName and tinted with its line color, and every
        // clone made in AddDot is copied from this tinted template.
        dotBase = Instantiate(Resources.Load("Pens/Dots/" + penBehavior.dotName, typeof(GameObject)) as GameObject);
        dotBase.transform.SetParent(dotContainer.transform, true);
        dotBase.GetComponent<RectTransform>().localScale = dotScale;
        dotBase.GetComponent<UnityEngine.UI.Image>().color = penBehavior.lineColor;
        for (int i = 0; i < poolSize; i++)
        {
            GameObject newDot = AddDot();
            dotList.Add(newDot);
        }
    }

    /// <summary>
    /// Takes the first pooled dot, or makes a new one when the list is empty.
    /// </summary>
    public GameObject GetDot()
    {
        GameObject retVal;
        if(dotList.Count > 0){
            retVal = dotList[0];
			dotList.Remove(retVal);
        }else{
            retVal = AddDot();
        }
        Garravel.DataUtils.SafeCall<GameObject>(onGetLineEvent, retVal);
        return retVal;
    }

    public FastLineRendererController GetLine()
    {
		FastLineRendererController retVal;
		if(lineList.Count > 0){
			retVal = lineList[0];
			lineList.Remove(retVal);
		}else{
			retVal = AddLine();
		}
		Garravel.DataUtils.SafeCall<GameObject>(onGetLineEvent, retVal.gameObject);
    	return retVal;
    }

    private GameObject AddDot()
    {
        GameObject newDot = GameObject.Instantiate<GameObject>(dotBase);
        newDot.name = "dot";
        newDot.transform.SetParent(dotContainer, true);
        newDot.GetComponent<RectTransform>().localScale = dotScale;
        newDot.tag = "lineDot";
        return newDot;
    }

    private FastLineRendererController AddLine()
    {
		// Each clone is initialised again with the camera and pen, and tagged "line".
		FastLineRendererController newLine = GameObject.Instantiate(fastLineBase);
		newLine.Init(this.mainCamera, this.penBehavior);
		newLine.name = "FastLineRendererGO";
		newLine.transform.SetParent(lineContainer, true);
		newLine.gameObject.tag = "line";
		return newLine;
    }


}
