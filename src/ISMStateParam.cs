using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State跳轉時傳遞參數物件，利用Dictionary&lt; int, object &gt;讓使用方可以根據自定義Key來設定及讀取資料
/// 使用時通常會先用Int定義Key, 例如
/// int SearchOpenStateType_Key = 1;
/// int SearchOpenTab_Key = 2; //表示打開哪一個頁籤 要打開My Card, Store, Offer
/// int MonsterSystemState_CardList_OpenToggle_Key = 3; //表示打開三小頁面 拍照圖鑑,合成圖鑑,My Card
/// int MonsterSystemState_CardList_OpenSubToggle_Key= 4; //表示打開三小頁面中，哪一個Sub Toggle
/// 之後就是透過StateChange傳過
///
/// 父層設定
/// ISMStateManager.StateChange(StateType.WorldSearchState,
///   new ISMStateParam(
///     new Dictionary
///     {
///       //指定是由4個按鈕進入monster system頁面
///       {SearchOpenStateType_Key, (int)SearchOpenStateType.MonsterSystemButton},
///       //指定進入頁面後, 顯示My Card Page
///       {SearchOpenTab_Key, (int)SearchWindow.SearchTabType.MyCard},
///     }
///    )
///  );
///  
/// 子層使用
/// bool success = ISMStateManager.Instance.GetParam&lt;SearchState, int&gt;(SearchOpenStateType_Key, out int OpenStateType_value);
/// </summary>
public class ISMStateParam : ScriptableObject
{
    private Dictionary<int, object> ParamDic = new Dictionary<int, object>();

    /// <summary>
    /// Assigning an existing key overwrites it, so the last value set wins and a repeated key never
    /// throws.
    /// </summary>
    public void SetParam(int key, object value)
    {
        if (ParamDic.ContainsKey(key))
        {
            ParamDic[key] = value;
        }
        else
        {
            ParamDic.Add(key, value);
        }
    }

    /// <summary>
    /// A missing key and a key stored with null both return null, so null cannot tell them apart.
    /// </summary>
    public object GetParam(int key)
    {
        if (ParamDic.ContainsKey(key))
        {
            return ParamDic[key];
        }
        else
        {
            return null;
        }
    }
}
