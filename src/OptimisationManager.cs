using UnityEngine;
using System.Collections.Generic;
using System;

public class OptimisationManager : SingletonMonoBehaviour<OptimisationManager>
{
    #region Data structures, etc...
    [Serializable]
    public class OptimisationControl
    {
        public string m_ButtonName;           //Name that is shown on the UI button and can be used to search the list.
        public int m_Bit;                      //Pref tracking bit.
        public EventDelegate m_EventDelegate;   //Associated callback function.
    }
    #endregion

    #region Variables
    public int m_CurrentBits;
    [SerializeField]
    public List<OptimisationControl> m_ControlList;
    
    /// <summary>
    /// The prototype optimised button
    /// </summary>
    public GameObject m_ButtonPrefab = null;
    public bool m_GlobalParticleToggle = false;
    #endregion
    
    #region Setup
    void Start ()
    {
        MoonBug.AddFunction(MoonBug.MoonBugPosition.BottomLeft, "Optimisation", DisplayUI);
    }

    /// <summary>
    /// Call with the saved bits to reload the previous system setup.
    /// </summary>
    /// <param name="lBits"></param>
    public void Init(int lBits)
    {
        //Iterate though all the current bits and execute the callback for all that are set.
        for (int i = 0; i < 32; ++i)
        {
            int currentBit = lBits & (1 << i);

            if(currentBit != 0)
            {
                OptimisationControl control = FindControl(i);

                if(control != null)
                    control.m_EventDelegate.Execute();
            }
        }
    }
    #endregion
    
    #region Search & Toggle
    /// <summary>
    /// Find the child control and use its callback to trigger the response.
    /// </summary>
    /// <param name="lMethodName"></param>
    /// <returns></returns>
    OptimisationControl FindControl(string lMethodName)
    {
        for (int i = 0; i < m_ControlList.Count; ++i)
        {
            if (m_ControlList[i].m_EventDelegate.methodName == lMethodName)
            {
                return m_ControlList[i];
            }
        }

        return null;
    }

    OptimisationControl FindControl(int lBit)
    {
        for (int i = 0; i < m_ControlList.Count; ++i)
        {
            if (m_ControlList[i].m_Bit == lBit)
            {
                return m_ControlList[i];
            }
        }

        return null;
    }

    bool Toggle(OptimisationControl lOptimisationControl)
    {
        //Toggle
        m_CurrentBits = m_CurrentBits ^ (1 << (lOptimisationControl.m_Bit & 31));

        //update UI
        if ((m_CurrentBits & 1 << lOptimisationControl.m_Bit) != 0)
        {
            if (UIButton.current != null)
                UIButton.current.transform.FindChild("Sprite Tick").gameObject.SetActive(false);

            return false;
        }
        else
        {
            if (UIButton.current != null)
                UIButton.current.transform.FindChild("Sprite Tick").gameObject.SetActive(true);
            
            return true;
        }
    }
    #endregion

    #region UI
    void DisplayUI()
    {
        Time.timeScale = 0;

        UIPanel panel = UI.Instance.DisplayPanel("OptimisationUI", true);
        Transform gridTransform = panel.transform.FindChild("Grid");
        UIGrid grid = gridTransform.GetComponent<UIGrid>();
        
        Generic.DestroyChildren(gridTransform);

        GameObject optimisationButtonObject = null;

        //Generate buttons
        int childCount = m_ControlList.Count;

        for(int i = 0; i < childCount; ++i)
        {
            optimisationButtonObject = Instantiate(m_ButtonPrefab);
            optimisationButtonObject.name = string.Format("Button{0}", i.ToString("d2"));
            optimisationButtonObject.GetComponent<UIButton>().onClick = new List<EventDelegate>() { m_ControlList[i].m_EventDelegate };
            optimisationButtonObject.transform.FindChild("Label").GetComponent<UILabel>().text = m_ControlList[i].m_ButtonName;
            optimisationButtonObject.transform.FindChild("Sprite Tick").gameObject.SetActive((m_CurrentBits & 1 << m_ControlList[i].m_Bit) == 0);
            Generic.ObjectAttach(optimisationButtonObject.transform, gridTransform);
        }

        grid.repositionNow = true;
    }

    public void DisplayUIExit()
    {
        UI.Instance.DisplayPanel("OptimisationUI", false);
        Time.timeScale = 1;
    }
    #endregion

    #region Callbacks
    //Hugo Shadow
    public void CallbackHugoShadow()
    {
        bool enabled = Toggle(FindControl("CallbackHugoShadow"));

        HugoController.Instance.HugoShadow(enabled);
    }

    public void CallbackWorldShadow()
    {
        bool enabled = Toggle(FindControl("CallbackWorldShadow"));

        if(enabled == true)
        {
            QualitySettings.SetQualityLevel(1);
        }
        else
        {
            QualitySettings.SetQualityLevel(2);
        }
    }

    public void CallbackCameraParticles()
    {
        Toggle(FindControl("CallbackCameraParticles"));
    }

    public void CallbackBloom()
    {
        if (Camera.main == null)
            return;

        FastBloom bloom = Camera.main.GetComponent<FastBloom>();

        if (bloom == null)
            return;

        bool enabled = Toggle(FindControl("CallbackBloom"));

        if (enabled == true)
        {
            bloom.enabled = true;
        }
        else
        {
            bloom.enabled = false;
        }
    }

    public void CallbackDecorations()
    {
        bool decorationFlag = Toggle(FindControl("CallbackDecorations"));

        DecorationLevel level = DecorationLevel.Fastest;

        if (decorationFlag == true)
        {
            level = DecorationLevel.Fantastic;
        }

        GameController.Instance.decorationLevel = level;
    }

    public void CallbackGlobalParticles()
    {
        bool enabled = Toggle(FindControl("CallbackGlobalParticles"));

        m_GlobalParticleToggle = enabled;
    }
    #endregion
}
