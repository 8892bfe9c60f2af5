/*
 * Caches this object's Image material at Start, also in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class uGuiBlur : MonoBehaviour
{
	//	ブラー用のマテリアル
	Material mMat;

	//	画像用のマテリアルを取ってくる
	void Start ()
	{
		Image image = gameObject.GetComponent<Image>();
		mMat = image.material;
	}
}
