/*
 * Builds one item button per entry in _Values under _Content, shows the selected entry's
 * localization key in _Text, and swaps the item icons between _OnImages and _OffImages. The toggle
 * opens and closes the content panel, and Close turns the toggle off and reports the current index
 * through _onDropDownValueChanged. _Values, _OnImages and _OffImages are indexed together, one
 * entry per item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 下拉式選單
/// </summary>
public class DropDownControl : MonoBehaviour
{
	public Toggle _DropDownToggle; //選單開關
	public LocalizedText _Text; //顯示字串
	public List<string> _Values; //結果值
	public List<Sprite> _OnImages; //開啟時圖示
	public List<Sprite> _OffImages; //關閉時圖示
	public Image _Image;

	private int _CurrentValue;

	/// <summary>
	/// 選單內容
	/// </summary>
	public RectTransform _Content;

	/// <summary>
	/// 選單內項目
	/// </summary>
	public GameObject _ItemPrefab;

	/// <summary>
	/// 動畫
	/// </summary>
	public Animator _Ani;

	protected void Awake()
	{
		CreateContent();
		// Runs after CreateContent because it iterates _Items; _CurrentValue is still 0 here, so
		// the first entry starts selected.
		SetValue(_CurrentValue);
		_Content.SetActive(false);
	}

	// Use this for initialization
	protected void Start()
	{
		/** 
         * 程式化設定參數，Unity Editor中會被蓋掉
         */
		_Content.anchorMin = new Vector2(0, 1);
		// Stretches the content across the parent's top edge; zeroing the horizontal offsets makes
		// its width match the parent while keeping its vertical offsets.
		_Content.anchorMax = new Vector2(1, 1);

		_Content.offsetMin = new Vector2(0, _Content.offsetMin.y);
		_Content.offsetMax = new Vector2(0, _Content.offsetMax.y);
	}

	protected void OnDestroy()
	{
		DestoryContent();
	}

	protected void OnEnable()
	{
		_DropDownToggle.onValueChanged.AddListener(OnToggle);
	}

	protected void OnDisable()
	{
		// Removes every runtime listener on the toggle's event, not only OnToggle.
		_DropDownToggle.onValueChanged.RemoveAllListeners();
	}

	/// <summary>
	/// 開關選單
	/// </summary>
	public void OnToggle(bool isOn)
	{
		if (isOn)
		{
			_Content.SetActive(true);
			if (_Ani)
			{
				_Ani.Play("DropDownOpen");
			}
		}
		else
		{
			if (_Ani)
			{
				_Ani.Play("DropDownClose");
			}
			_Content.SetActive(false);
		}
	}

	/// <summary>
	/// 設定選擇結果
	/// </summary>
	public void SetValue(int value)
	{
		_CurrentValue = value;
		// An out-of-range value is still stored, so Close reports it, but the text and icons stay
		// unchanged; with 3 values, SetValue(5) stores 5 and changes nothing on screen.
		if (value >= 0 && _Values.Count > value)
		{
			_Text.SetLocalizationName(_Values[value]);
			int i = 0;
			// With value 1 of 3 items, item 1 and _Image get _OnImages[1], while items 0 and 2 get
			// their off sprites.
			foreach (DropDownItemButton item in _Items)
			{
				if (i == value)
				{
					item.SetImage(_OnImages[i]);
					_Image.sprite = _OnImages[i];
				}
				else
				{
					item.SetImage(_OffImages[i]);
				}
				i++;
			}
		}
	}

	/// <summary>
	/// UI物件用
	/// </summary>
	public void Close()
	{
		_DropDownToggle.isOn = false;
		_onDropDownValueChanged?.Invoke(_CurrentValue);
	}

	/// <summary>
	/// 建立內容
	/// </summary>
	private void CreateContent()
	{
		_Items.Clear();
		int i = 0;
		foreach (string option in _Values)
		{
			GameObject newObj = Instantiate(_ItemPrefab, _Content);
			newObj.SetActive(true);
			DropDownItemButton newButton = newObj.GetComponent<DropDownItemButton>();
			// Each item carries its index, which maps it back to its entry in _Values.
			newButton._Value = i;
			newButton.SetText(option);
			i++;
			_Items.Add(newButton);
		}
	}

	private void DestoryContent()
	{
		foreach (DropDownItemButton item in _Items)
		{
			Destroy(item.gameObject);
		}
		_Items.Clear();
	}

	public void SetEnable(bool enable)
	{
		gameObject.SetActive(enable);
	}

	/// <summary>
	/// 訂閱改變選項時抱用的物件
	/// </summary>
	public DropDownControlEvent _onDropDownValueChanged = new DropDownControlEvent();
	/// <summary>
	/// Filled by CreateContent in Awake and emptied by DestoryContent in OnDestroy.
	/// </summary>
	private List<DropDownItemButton> _Items = new List<DropDownItemButton>();
}

[Serializable]
public class DropDownControlEvent : UnityEvent<int> { }
