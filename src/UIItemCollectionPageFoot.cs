/*
 * Shows a 1-based "page / total" label on its own Text or, failing that, on a child Text. Init
 * stores the total and SetPage formats it; e.g. Init(5) then SetPage(2) gives "3 / 5", and a total
 * of 0 gives "0 / 0".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Timers;

public class UIItemCollectionPageFoot : MonoBehaviour {

    private Text _DefaultLabel;

    protected int _Total;
    protected int _Current;

	void Awake()
	{
		_DefaultLabel = GetComponent<Text>();
        if(_DefaultLabel == null)
            _DefaultLabel = GetComponentInChildren<Text>();
	}
    

    public virtual void Init(int total)
    {
        _Total = total;
    }

    public virtual void SetPage(int cur)
    {
        _Current = cur;        
        if (_DefaultLabel != null)
        {
            int page = _Current + 1;
            if(_Total == 0) page = 0;
            _DefaultLabel.text = string.Format("{0} / {1}", page, _Total);
        }
    }

}
