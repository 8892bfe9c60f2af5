/*
 * Builds the geometry that a panorama is drawn on. It keeps four lens child meshes and an optional
 * logo mesh under this object. Setters store the native pilot type, parameter string, FOV offset,
 * sphere or flat mode, and stitched and focus-area flags, so they must be called before
 * GenerateMesh, which reads them all. In stitched mode GenerateMesh builds one grid mesh in C#.
 * Otherwise it asks the "mappano" native library for each lens mesh and copies the result into the
 * managed arrays. RefreshMaterial then gives each lens the matching material from the
 * MultiFisheyePlayer on the same object.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class MakePano : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so getSingle returns null until an instance has woken.
	/// </summary>
	private static MakePano mSingle;
	static readonly int CAMERA_COUNT = 4;
    public Shader mShaderLogo;
	float mFovAdd = 0f;
	bool mIsSphereMode = true;
	string mParamStr = null;
	/// <summary>
	/// Passed unchanged to every native call. SetPilotType only ever stores 0 or 1.
	/// </summary>
	int mPilotType = 0;
	/// <summary>
	/// Truncated to an int and used as the index into the logo table in ResetLogoUV, so the default
	/// 10 picks entry 10.
	/// </summary>
	float mLogoSize = 10;
	byte[] mLogoBuffer;
	GameObject mLogoObj;
	bool mIsStitched = false;
	bool mIsFocusArea = false;

	[DllImport ("mappano", EntryPoint = "GenerateMeshByEncryptStringWin")]
	static extern int GenerateMeshByEncryptStringWin (int pilotType, int cameraIndex, string encryptStr, float fovAdd, float aspect, out int vCount, out int tCount);
	[DllImport ("mappano", EntryPoint = "CopyMeshData")]
	static extern void CopyMeshData (System.IntPtr vertices, System.IntPtr uvs, System.IntPtr triangles);
	[DllImport ("mappano", EntryPoint = "CopyMeshDataSphere")]
	static extern void CopyMeshDataSphere (System.IntPtr vertices, System.IntPtr uvs, System.IntPtr triangles);

	public static MakePano getSingle () {
		return mSingle;
	}

	void Awake () {
		mSingle = this;
	}

	public void SetParem (string paramStr) {
		mParamStr = paramStr;
	}

	public void SetFov (float fov) {
		mFovAdd = fov;
	}
   //设置序列号
    public void SetSerialNumber(string sn)
    {
    }

    public void SetLogoSize (float size) {
        mLogoSize = size;
    }

    /// <summary>
    /// A null or empty type keeps the previous value. Any string containing "one" gives 1, so
    /// "phone" also gives 1.
    /// </summary>
    public void SetPilotType(string type) {
        if (StringExtension.IsNullOrEmpty(type)) {
            return;
        }

        if (type.Contains("one")) {
            mPilotType = 1;
        } else {
            mPilotType = 0;
        }
    }

	public void SetIsSphere (bool isSphere) {
		mIsSphereMode = isSphere;
		// In fisheye stitch mode the logo is only visible in sphere mode.
		if (mLogoObj != null && MultiFisheyePlayer.mVideoStitchMode == MultiFisheyePlayer.VideoStitchMode.FISHEYE) {
			mLogoObj.SetActive (mIsSphereMode);
		}
	}

	public bool GetIsSphere () {
		return mIsSphereMode;
	}

    /// <summary>
    /// The logo is built at once with the current mLogoSize and mFovAdd, so SetLogoSize and SetFov
    /// must come first to take effect.
    /// </summary>
    public void SetLogoBuffer(byte[] buffer) {
		mLogoBuffer = buffer;
		GenerateLogoMesh ();
	}

	public void SetIsStitched (bool isStitched) {
		mIsStitched = isStitched;
	}

	public void SetIsFocusArea (bool isFocusArea) {
		mIsFocusArea = isFocusArea;
	}

	public void RefreshMaterial () {
		MultiFisheyePlayer mp = GetComponent<MultiFisheyePlayer>();
		// Child i (0 to 3) takes material i. A lens whose material is null has its renderer turned
		// off instead of drawing unassigned.
		for (int i = 0; i < CAMERA_COUNT; ++i) {
			if (i < transform.childCount) {
				MeshRenderer meshRenderer = transform.GetChild(i).gameObject.GetComponent<MeshRenderer>();
				meshRenderer.sharedMaterial = mp.mMaterial[i];
				meshRenderer.enabled = (mp.mMaterial[i] != null);
			}
		}
	}

	public void DeleteMesh() {
        // Destroys every child, including the logo object if there is one.
        foreach (Transform child in transform) {
			Object.Destroy (child.gameObject);
		}
	}

	public void GenerateMesh () {
		Debug.LogFormat ("GenerateMesh isStitched[{3}] fov[{0}] isSphereMode[{1}] {2}", mFovAdd, mIsSphereMode, mParamStr, mIsStitched);
		if (mIsSphereMode) {
			// Flat mode shifts the plane by half its 360 by 180 extent so that it is centred, and
			// pushes it 200 units forward.
			transform.localPosition = Vector3.zero;
		} else {
			transform.localPosition = new Vector3 (-180f, -90f, 200f);
		}
        
		// Maps child m to the native camera index, so child 1 is built from camera 2 and child 3
		// from camera 1.
		int[] cameraIndex = new int[4] { 0, 2, 3, 1 };
		if (transform.childCount < CAMERA_COUNT) {
            for (int i = 0; i < CAMERA_COUNT; ++i) {
                GameObject obj = new GameObject("makepano" + i, typeof(MeshRenderer), typeof(MeshFilter));
                obj.transform.SetParent(transform, false);
                obj.layer = LayerMask.NameToLayer("MakePano");
            }
            // A logo made before the lens meshes goes after them, so children 0 to 3 stay the lenses.
            if (mLogoObj != null) {
                mLogoObj.transform.SetAsLastSibling();
            }
		}

		// Stitched mode draws only child 0. The other three lenses are hidden before the filters
		// are gathered.
		transform.GetChild (1).gameObject.SetActive (!mIsStitched);
		transform.GetChild (2).gameObject.SetActive (!mIsStitched);
		transform.GetChild (3).gameObject.SetActive (!mIsStitched);

        // Without includeInactive, GetComponentsInChildren skips hidden children, so in stitched
        // mode index 0 is still child 0.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		if (mIsStitched) {
			if (meshFilters[0].mesh) {
				// The old mesh is destroyed before it is replaced so that it does not stay behind
				// unused.
				Object.Destroy (meshFilters[0].mesh);
			}
			meshFilters[0].mesh = new Mesh ();

			int cellHor = 3;
			int cellVer = 2;

			if (mIsSphereMode) {
				// A sphere uses 2-degree cells: 181 x 91 = 16471 vertices. The flat case uses 3 x
				// 2 cells of 120 by 90 units.
				cellHor = 180;
				cellVer = 90;
			}
			// The width of one third of the columns, for example 60 in sphere mode, used by the
			// focus-area UV bands.
			int cellArea = cellHor / 3;


			int nVertices = (cellHor + 1) * (cellVer + 1);

			float lonStep = 360f / cellHor;
			float latStep = 180f / cellVer;


			Vector3[] vertices = new Vector3[nVertices];
			Vector2[] uvs = new Vector2[nVertices];
			Color[] colors = new Color[nVertices];
			for (int i = 0; i < cellVer + 1; i++) {
				for (int j = 0; j < cellHor + 1; j++) {
					int index = i * (cellHor + 1) + j;
					// Vertices start as a flat grid measured in degrees. Sphere mode then bends it
					// onto a sphere below.
					vertices [index].x = j * lonStep;
					vertices [index].y = i * latStep;
					// Focus area gives each outer third 5% of the texture and the middle third
					// 90%. With 180 columns: j=60 gives 0.05, j=90 gives 0.5 and j=120 gives 0.95.
					if (mIsFocusArea) {
						if (j <= cellHor / 3) {
							uvs [index].y = 0.05f * j / cellArea;
						} else if (j >= cellHor / 3 * 2) {
							uvs [index].y = 1f - 0.05f * (cellHor - j) / cellArea;
						} else {
							uvs [index].y = 0.05f + 0.9f * (j - cellArea) / cellArea;
						}
					} else {
						uvs [index].y = 1.0f * j / cellHor;
					}
					// The texture's x runs along latitude and is reversed, while y runs along
					// longitude.
					uvs [index].x = 1f - 1.0f * i / cellVer;
					colors [index] = Color.white;
					if (mIsSphereMode) {
						// Row 0 gives latitude -90 degrees, so it lands at y = -100. Every vertex
						// sits on a sphere of radius 100.
						float lonn = vertices [index].x * Mathf.Deg2Rad + Mathf.PI;
						float latt = vertices [index].y * Mathf.Deg2Rad - Mathf.PI / 2f;
						vertices [index].y = Mathf.Sin (latt) * 100;
						float ringRadius = Mathf.Cos (latt) * 100;
						vertices [index].x = Mathf.Sin (lonn) * ringRadius;
						vertices [index].z = Mathf.Cos (lonn) * ringRadius;
					}
				}
			}
			int[] triangles = new int[cellHor * cellVer * 6];
			int ti = 0;
			for (int i = 0; i < cellVer; i++) {
				for (int j = 0; j < cellHor; j++) {
					// Each cell splits into two triangles, (a, a+w, a+w+1) and (a, a+w+1, a+1),
					// where w = cellHor+1. With cellHor=3, cell 0 gives (0,4,5) and (0,5,1).
					int index = i * (cellHor + 1) + j;
					triangles [ti] = index;
					triangles [ti + 1] = triangles [ti] + (cellHor + 1);
					triangles [ti + 4] = triangles [ti + 1] + 1;
					triangles [ti + 5] = triangles [ti] + 1;
					triangles [ti + 2] = triangles [ti + 1] + 1;
					triangles [ti + 3] = triangles [ti];
					ti += 6;
				}
			}
			meshFilters[0].mesh.vertices = vertices;
			meshFilters[0].mesh.uv = uvs;
			meshFilters[0].mesh.triangles = triangles;
			meshFilters[0].mesh.colors = colors;
			meshFilters[0].mesh.RecalculateBounds ();
		} else {
			for (int m = 0; m < CAMERA_COUNT; ++m) {
				int vCount, tCount;
                // The native call returns 0 on success and fills in the vertex and index counts.
                // The copy functions then write into arrays of exactly those sizes. The aspect is
                // fixed at 0.625 here.
                int ret = GenerateMeshByEncryptStringWin(mPilotType, cameraIndex[m], mParamStr, mFovAdd, 0.625f, out vCount, out tCount);
				if (ret == 0) {
					int[] triangles = new int[tCount];
					Vector3[] vertices = new Vector3[vCount];
					Vector3[] uvs = new Vector3[vCount];
					// fixed needs an element at index 0, so empty counts skip the copy and leave
					// an empty mesh.
					if (vCount > 0 && tCount > 0) {
						unsafe {
							fixed (void* vp = &vertices [0], up = &uvs [0], tp = &triangles [0]) {
								if (mIsSphereMode) {
									CopyMeshDataSphere ((System.IntPtr)vp, (System.IntPtr)up, (System.IntPtr)tp);
								} else {
									CopyMeshData ((System.IntPtr)vp, (System.IntPtr)up, (System.IntPtr)tp);
								}
							}
						}
					}
					Vector2[] uv = new Vector2[vCount];
					Color[] colors = new Color[vCount];
					// The native UV comes as a Vector3. Its z value is passed on as vertex alpha,
					// and the colour channels are zero.
					for(int i=0; i<vCount; ++i){
						uv[i] = uvs[i];
						colors[i].r = 0;
						colors[i].g = 0;
						colors[i].b = 0;
						colors[i].a = uvs[i].z;
					}
					MeshFilter mf = meshFilters[m];
					if (mf.mesh) {
						Object.Destroy (mf.mesh);
					}
					mf.mesh = new Mesh ();
					mf.mesh.vertices = vertices;
					mf.mesh.uv = uv;
					mf.mesh.triangles = triangles;
					mf.mesh.colors = colors;
					mf.mesh.RecalculateBounds ();
				} else {
					Debug.LogErrorFormat ("GenerateMesh error ret:{0}", ret);
				}
			}
        }
		// Re-applies materials because the lens meshes may have just been recreated.
		RefreshMaterial ();
	}
    
    void GenerateLogoMesh() {
        if (mLogoBuffer.IsNull()) {
            if (mLogoObj != null) {
                mLogoObj.SetActive (false);
            }
            return;
        }

        // LoadImage resizes this 1x1 texture to the image. Its second argument makes the texture
        // non-readable after upload.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false, false);
        // If the image fails to decode, the logo object is left as it was.
        if (texture.LoadImage(mLogoBuffer, true)) {
			if (mLogoObj == null) {
				mLogoObj = new GameObject("LogoMesh", typeof(MeshRenderer), typeof(MeshFilter));
				mLogoObj.transform.SetParent(transform, false);
				mLogoObj.layer = LayerMask.NameToLayer("MakePano");
			} else {
				mLogoObj.SetActive (true);
			}
			MeshRenderer meshRenderer = mLogoObj.GetComponent<MeshRenderer>();
			meshRenderer.material = new Material(mShaderLogo);
			meshRenderer.material.mainTexture = texture;
			ResetLogoUV ((int)mLogoSize, mFovAdd, mLogoObj);
        }
    }

	unsafe void ResetLogoUV (int percent, float fov, GameObject obj) {
        string[] logoTable = new string[] {
            "PE00002000000000E31288C50AD07884208FF2939281DB94", //0
			"PE0000200000000069017738314C60B117BA38B2AE326CE5", //1
			"PE00002000000000363BB30A36F4FA410C7EAA47DCA4271C", //2
			"PE00002000000000CD25DEE8854BE0DAB40748505C9C76C9", //3
			"PE00002000000000DE9DB6DDE6161CB3C2CC0FFFC7E76BB2", //4
			"PE000020000000001D1DD3CDD57EA9C154CAB93336E19944", //5
			"PE000020000000003C8DFCEB4EDB4C1FF67F5F79EBBC78BC", //6
			"PE00002000000000F3DB2A81B24034D171C68029A07FE132", //7
			"PE00002000000000E075EEEBD3046F94F3721D1B4C361F06", //8
			"PE000020000000007E468159294F2BA70B247C26D8DB48B0", //9
			"PE00002000000000207A916BCD200CC6D5F1D7455024D2B8", //10
			"PE000020000000000E5EDCF1716460401936B8897A3E6E55", //11
			"PE000020000000001A217A30DEB8B92D297968BCC1E03E40", //12
			"PE0000200000000045E6E21688C883390BAE2C68DE931E85", //13
			"PE0000200000000068EE7B31E5281841A7B068F2C6E11906", //14
			"PE00002000000000407BE33B7B8D06E1B5AC2F2DBEB5B7F7", //15
			"PE00002000000000105A9D6DF1EC42B59E61C08FB50813E8", //16
			"PE00002000000000478941E8D614C6F4CF6949E51D19B0A1", //17
			"PE0000200000000095B370008AF1F35CD33E0C73F00DD93D", //18
			"PE00002000000000237EAE35C53648EC27DBF0C25A277701", //19
			"PE000020000000006A348DFB8C9DD8E08001B84B9CC74841", //20
			"PE0000200000000022374BFC5BBAC0ED2A2771E4B2A042A3", //21
			"PE00002000000000578EABE24BE46632304301FB7B2E196C", //22
			"PE00002000000000F778872CD00713BCA69A7146D2224B81", //23
			"PE00004000000000605EF785E5D6316C249295A9B028A9105CD33872168F1E6FE4439B4480636618", //24
			"PE0000400000000080B4F69E58686420982B43889B4CDEBF5CD33872168F1E6FE4439B4480636618", //25
			"PE000040000000005E19DDEED270135629D9FB04B71EF4595CD33872168F1E6FE4439B4480636618" //26
        };
		int vCount, tCount;
		// The logo uses camera index 0 with a square aspect of 1. The logo size picks the table
		// entry, so it must be from 0 to 26.
		int ret = GenerateMeshByEncryptStringWin (mPilotType, 0, logoTable[percent], fov, 1f, out vCount, out tCount);
		if (ret == 0) {
			int[] triangles = new int[tCount];
			Vector3[] vertices = new Vector3[vCount];
			Vector3[] uvs = new Vector3[vCount];
			if (vCount > 0 && tCount > 0) {
				fixed (void* vp = &vertices [0], up = &uvs [0], tp = &triangles [0]) {
					if (mIsSphereMode) {
						CopyMeshDataSphere ((System.IntPtr)vp, (System.IntPtr)up, (System.IntPtr)tp);
					}
				}
			}
			Vector2[] uv = new Vector2[vCount];
			Color[] colors = new Color[vCount];
			for(int i=0; i<vCount; ++i){
				uv[i] = uvs[i];
				colors[i].r = 0;
				colors[i].g = 0;
				colors[i].b = 0;
				colors[i].a = uvs[i].z;
			}

			MeshFilter mf = obj.GetComponent<MeshFilter>();
			if (!mf.mesh) {
				mf.mesh = new Mesh ();
			}
			// The old triangles may name vertices the new logo lacks, so the old mesh is cleared first.
			mf.mesh.Clear ();
			mf.mesh.vertices = vertices;
			mf.mesh.uv = uv;
			mf.mesh.triangles = triangles;
			mf.mesh.colors = colors;
		} else {
			Debug.LogErrorFormat ("MakeLogo error ret:{0}", ret);
		}
	}
}
