/*
 * Places a textured or text element in screen space, scaled from a design resolution that is read
 * once into the shared originalScreenSize. It draws either through OnGUI with a flip-and-rotate
 * GUI matrix, or as a quad under a single shared orthographic camera. Start fills in defaults and
 * calls UpdateSettings, which recomputes spriteRect, the pivot matrix and, in ortho mode, the
 * quad's vertices and UVs. OnGUI repeats that work on every GUI pass before drawing. Update
 * hit-tests spriteRect against the mouse or touches, swaps in the rollover texture, tracks the
 * static currentlyOver item and dispatches matching GuiAction entries by SendMessage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GuiItem : MonoBehaviour
{

	
	/// <summary>
	/// In OnGUI mode the texture is drawn with GUI.DrawTexture; in OrthoMesh mode a quad under the
	/// ortho camera shows it instead, and DrawContent then skips the texture but still draws the
	/// text.
	/// </summary>
	public enum GUIMode { OnGUI, OrthoMesh };
	public GUIMode mode;
	/// <summary>
	/// Template that GetOrthoMaterial copies once for each distinct texture; it must be assigned
	/// before the ortho mesh is built.
	/// </summary>
	public Material orthoMaterialSource;
	
	private Vector2 lastScreenSize;
	
	public Color tint = Color.white;
	/// <summary>
	/// Size in design-resolution pixels; UpdateSettings multiplies it by the screen-to-design ratio
	/// when scaleWithResize is set.
	/// </summary>
	public Vector2 size = new Vector2(128, 128);
	public bool scaleWithResize = true;
	public bool preserveAspect = true;
	private Vector2 pos = new Vector2(0, 0);
	/// <summary>
	/// Texture restored when the pointer leaves; captured in Start and replaced by SetTexture.
	/// </summary>
	private Texture2D originalTexture;
	private Texture2D rolloverTexture;
	public Texture2D texture;
	/// <summary>
	/// Looked up by name through Texture(); the entry named "Rollover" becomes the hover texture in
	/// Start.
	/// </summary>
	public NamedTexture[] extraTextures;
	public float angle;
	public GuiItemSizeMode sizeMode;
	public int depth;

	public string text;
	public bool localise;
	public GuiAction[] actions;
	public bool flipH, flipV;
	/// <summary>
	/// Flip, rotate and pivot transform that DrawContent assigns to GUI.matrix; rebuilt on every
	/// UpdateSettings.
	/// </summary>
	Matrix4x4 matrix = new Matrix4x4();



	/// <summary>
	/// One material per texture, so swapping textures back and forth reuses materials instead of
	/// copying the source again.
	/// </summary>
	private Dictionary<Texture2D,Material> textureMaterials = new Dictionary<Texture2D,Material>();

	public GUIStyle style;
    public bool revealRect;
    static Texture2D _revealRectTexture;
	/// <summary>
	/// When false, mouse is not read from Input and other code can set the static position; a touch
	/// inside the rect still overwrites it.
	/// </summary>
	public static bool useRealMouse = true;
	public bool flipY;
	/// <summary>
	/// Screen-space rect centred on pos, used both for drawing and for hit testing; its y follows
	/// the alignment rules and flipY in UpdateSettings.
	/// </summary>
	[HideInInspector]
	public Rect spriteRect;

	Vector2 pivot;
	bool within;
	[HideInInspector]
	public static Vector3 mouse;
	/// <summary>
	/// Shared by all items: the last item with includeForCurrentlyOver whose rect held the pointer,
	/// cleared only by that same item when the pointer leaves it.
	/// </summary>
	public static GuiItem currentlyOver;
	public bool includeForCurrentlyOver = true;
	public string keyPress = string.Empty;
	
	public Vector2 uvOffset = Vector2.zero;
	public Vector2 uvScale = Vector2.one;
	
	
	/// <summary>
	/// Design resolution shared by every item; an all-zero value means it has not been read yet, so
	/// only the first Awake loads it from project metadata.
	/// </summary>
	public static Vector2 originalScreenSize = new Vector2();
	
	void Awake()
	{
		createdOrthoMesh = false;
		if (originalScreenSize == new Vector2()) {
			originalScreenSize = new Vector2((float)ProjectMetadata.Get("DefaultWidth"), (float)ProjectMetadata.Get("DefaultHeight")); 
			Debug.Log("Read original screen size as: " + originalScreenSize + " from project metadata");
			
		}
		
			
	}
	
	/// <summary>
	/// Builds a quad centred on the origin, sized by size, with UVs spanning uvOffset to
	/// uvOffset+uvScale. Vertex order is bottom-left, bottom-right, top-left, top-right, and the
	/// triangle list 0,2,1 / 1,2,3 depends on it. A child of the ortho camera with the same name is
	/// reused if present, so orthoCam must already be set, as OnEnable ensures by calling
	/// CreateOrthoCam first. Only a newly made object gets the renderer and material;
	/// UpdateSettings later replaces the vertices with screen-space ones.
	/// </summary>
	void CreateOrthoMesh()
	{						
		Mesh mesh = new Mesh();
		Vector3 meshPos = transform.position;
		
		mesh.vertices = new Vector3[]{
			new Vector3(-0.5f*size.x, -0.5f*size.y, 0),
			new Vector3(0.5f*size.x, -0.5f*size.y, 0),
			new Vector3(-0.5f*size.x,0.5f*size.y, 0),
			new Vector3(0.5f*size.x,0.5f*size.y, 0),
			
		};
		
		mesh.uv = new Vector2[]{
			new Vector2(uvOffset.x,uvOffset.y),
			new Vector2(uvOffset.x+uvScale.x,uvOffset.y),
			new Vector2(uvOffset.x,uvOffset.y+uvScale.y),
			new Vector2(uvOffset.x+uvScale.x,uvOffset.y+uvScale.y),
		};
		
		mesh.triangles = new int[6]{0,2,1,1,2,3};
		mesh.RecalculateNormals();
		
		if(orthoMeshObj == null){
			string meshObjName = name+" ortho mesh obj";
			Transform t = orthoCam.transform.Find(meshObjName);
			if(t != null)
				orthoMeshObj = t.gameObject;
			else{
				orthoMeshObj = new GameObject(meshObjName);
				orthoMeshObj.transform.parent = orthoCam.transform;
				// Ten units ahead of the camera, which sits at z -10, so the quad lies inside its
				// view until UpdateSettings repositions it.
				orthoMeshObj.transform.localPosition = Vector3.forward*10;
				
				// The GUI layer matches the camera's culling mask, so this camera draws the quad.
				orthoMeshObj.layer = LayerMask.NameToLayer("GUI");
				MeshFilter filter = orthoMeshObj.AddComponent<MeshFilter>();
				filter.mesh = mesh;
					
				MeshRenderer rend = orthoMeshObj.gameObject.AddComponent<MeshRenderer>();		
				rend.material = GetOrthoMaterial(texture);
			}
		}else{
			orthoMeshObj.GetComponent<MeshFilter>().mesh = mesh;
		}
		
		createdOrthoMesh = true;
		orthoMesh = mesh;
	}
	/// <summary>
	/// Finds the one camera by name or creates it; orthoCam is static, so every item shares it. A
	/// new camera draws only the GUI layer, clears nothing so it overlays earlier cameras, and uses
	/// depth 999 so it renders after them.
	/// </summary>
	void CreateOrthoCam()
	{
		GameObject camO  = GameObject.Find("GUI Ortho Cam");
		if(camO == null){
			GameObject camObj = new GameObject("GUI Ortho Cam",new Type[]{typeof(Camera)});
			orthoCam = camObj.camera;		
			// Half the design height; UpdateSettings resets it to half the current screen height
			// once a mesh exists.
			orthoCam.orthographicSize = originalScreenSize.y/2;
			orthoCam.cullingMask = 1<<LayerMask.NameToLayer("GUI");
			orthoCam.clearFlags = CameraClearFlags.Nothing;
			orthoCam.isOrthoGraphic = true;
			orthoCam.depth = 999;
			orthoCam.transform.position = Vector3.forward*-10;
		}else{
			orthoCam = camO.camera;
		}
	}
	
	/// <summary>
	/// The texture is the dictionary key, so it must not be null, since Dictionary rejects a null
	/// key.
	/// </summary>
	Material GetOrthoMaterial(Texture2D texture)
	{
		if(textureMaterials.ContainsKey(texture)) return textureMaterials[texture];
		
		Material mat = new Material(orthoMaterialSource);
		mat.mainTexture  =texture;		
		mat.name = "Temp Ortho Material for "+texture.name;
		textureMaterials[texture] = mat;
		
		return mat;
	}
	
	
	// Use this for initialization
	void Start ()
	{
	
		// These defaults keep the later foreach loops and style reads from meeting null.
		if(extraTextures == null) extraTextures = new NamedTexture[0];
		if(actions ==null) actions = new GuiAction[0];
		if(style == null) style = new GUIStyle();
		originalTexture = texture;
	
		// The rollover texture is fixed here; later changes to extraTextures do not affect it.
		if(Texture("Rollover") != null)
			rolloverTexture = Texture("Rollover");
		
		// Localised only in play mode, so the edit-mode run of Start leaves the key in text rather
		// than replacing it with the translation.
		if(Application.isPlaying)
		{
			if(localise)
				text = Messages.Get(text);
		}
		
		UpdateSettings();
	}
	
	
	GameObject orthoMeshObj;
	Mesh orthoMesh;
	
	/// <summary>
	/// Linear search: the first entry with a matching name wins, and null comes back when none
	/// matches.
	/// </summary>
	public Texture2D Texture(string name)
	{
		foreach(NamedTexture tex in extraTextures)
			if(tex.name == name)
				return tex.texture;
		return null;
	}
	/// <summary>
	/// Builds the camera and quad when no mesh is marked as created; otherwise it re-shows the
	/// existing renderer. Nothing is built without a texture or outside OrthoMesh mode.
	/// </summary>
	void OnEnable ()
	{
		if(texture != null && mode == GUIMode.OrthoMesh)
		{
			if(!createdOrthoMesh)
			{
				CreateOrthoCam();			
				CreateOrthoMesh();
			}else{
				if(orthoMeshObj != null){
					orthoMeshObj.renderer.enabled = true;
				}
			}
		}
	
	}
	
	/// <summary>
	/// Destroys the quad and its mesh and clears the flag, so the next enable rebuilds them. In the
	/// editor the shared reveal texture is destroyed too, and revealRectTexture recreates it on its
	/// next use.
	/// </summary>
	void OnDisable()
	{
		Debug.Log("GUIItem "+gameObject.name+" disabled");
		if(Application.isEditor)
			DestroyImmediate(_revealRectTexture);
		if(createdOrthoMesh && orthoMeshObj != null)
		{		
			orthoMeshObj.renderer.enabled = false;
			DestroyImmediate(orthoMeshObj);
			DestroyImmediate(orthoMesh);
			createdOrthoMesh = false;
		}
				
	}
	/// <summary>
	/// Returns to the base texture, undoing rollover swaps or direct assignments to texture.
	/// </summary>
	public void ResetTexture()
	{
		texture = originalTexture;
	}
	/// <summary>
	/// Also becomes the texture the item returns to when the pointer leaves it.
	/// </summary>
	public void SetTexture(string name)
	{
		texture = originalTexture = Texture(name);
	}
	/// <summary>
	/// Converts the transform's design-space position into screen pixels according to
	/// style.alignment. Each axis measures from the screen edge or centre named by the anchor and
	/// scales the distance by the resize ratio, so anchored items stay put as the screen changes;
	/// the rect is then centred on that point. Example: design 1024x768, screen 2048x1536,
	/// upper-right anchor, position (1000,700). The scale is 2, x = 2048-(1024-1000)*2 = 2000 and y
	/// = 1536-(768-700)*2 = 1400.
	/// </summary>
	void UpdateSettings()
	{
		pos = new Vector2(transform.position.x,transform.position.y);
		
		// A negative scale mirrors the drawn content about the pivot.
		float scaleX = flipH ? -1 : 1;
		float scaleY = flipV ? -1 : 1;
		Vector3 scale = new Vector3(scaleX,scaleY,1);
		
		Matrix4x4 m1 = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
		Matrix4x4 m3 = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0,0,angle), Vector3.one);

		transform.localRotation = Quaternion.Euler(0,0,-angle);
		
		Vector2 ss = size;
		
		float scaleValY = 1f;
		float scaleValX = 1f;
		
		if(scaleWithResize)
		{
			scaleValX = Screen.width/originalScreenSize.x;
			scaleValY = Screen.height/originalScreenSize.y;
			
			// Both axes take the smaller ratio: a 2048x768 screen against a 1024x768 design gives
			// 2 and 1, so both become 1 and the item keeps its shape.
			if(preserveAspect)
			{
				if(scaleValX > scaleValY)
				{
					scaleValX = scaleValY;
				}else{
					scaleValY = scaleValX;	
				}
			}
			
			ss.x = size.x * scaleValX;
			ss.y = size.y * scaleValY;			
		}
		
		
		// Each of the nine TextAnchor values falls into exactly one row band and one column band
		// below, so both coordinates are always recomputed.
		if(style.alignment ==TextAnchor.LowerCenter||
			style.alignment ==TextAnchor.LowerLeft||
			style.alignment ==TextAnchor.LowerRight)
			pos.y = transform.position.y*scaleValY;
		
		if(style.alignment ==TextAnchor.MiddleCenter ||
			style.alignment ==TextAnchor.MiddleLeft||
			style.alignment ==TextAnchor.MiddleRight)
			pos.y = (Screen.height/2) - ((originalScreenSize.y/2)- transform.position.y)*scaleValY;
		
		if(style.alignment ==TextAnchor.UpperCenter||
			style.alignment ==TextAnchor.UpperLeft||
			style.alignment ==TextAnchor.UpperRight)
			pos.y = Screen.height - (originalScreenSize.y-transform.position.y)*scaleValY;
		
		
		
		
		if(style.alignment ==TextAnchor.LowerCenter||
			style.alignment ==TextAnchor.MiddleCenter||
			style.alignment ==TextAnchor.UpperCenter)
			pos.x = Screen.width/2 - (originalScreenSize.x/2 - transform.position.x)*scaleValX;
		
		if(style.alignment ==TextAnchor.LowerLeft ||
			style.alignment ==TextAnchor.MiddleLeft||
			style.alignment ==TextAnchor.UpperLeft)
			pos.x =transform.position.x*scaleValX;
		
		
		if(style.alignment ==TextAnchor.LowerRight||
			style.alignment ==TextAnchor.MiddleRight||
			style.alignment ==TextAnchor.UpperRight)
		{
			pos.x = Screen.width- (originalScreenSize.x-transform.position.x)*scaleValX;
			
		}
		
			
		// Mirrors against the screen height, e.g. y 100 on a 768-high screen becomes 668.
		if(flipY)
		{
			pos.y = Screen.height- pos.y;
			
		}
		
		spriteRect = new Rect(pos.x,pos.y,ss.x,ss.y);
		
		pivot = new Vector2(0, 0);
		
		
		// pos is the centre, so the min corner sits half a size back on each axis.
		spriteRect.x -=(ss.x*0.5f);
		spriteRect.y -=(ss.y*0.5f);
		
		// The pivot ends up equal to pos, the rect's centre.
		pivot.x = spriteRect.xMin+(spriteRect.width*0.5f);
		pivot.y = spriteRect.yMin+(spriteRect.height*0.5f);
		
		Matrix4x4 m2 = Matrix4x4.TRS(new Vector3(-pivot.x,-pivot.y,0), Quaternion.identity, Vector3.one);
		Matrix4x4 m4 = Matrix4x4.TRS(new Vector3(pivot.x,pivot.y,0), Quaternion.identity, Vector3.one);
		// Flips, then rotates by angle, about the drawn rect's centre: move it to the origin,
		// flip, rotate, move back.
		matrix = m4*m3*m1*m2;
				
		// The camera is centred on the screen with half the screen height as its size, so one
		// world unit equals one pixel. The quad is offset by minus that same position, which
		// places it at the world origin, so vertices can use spriteRect's screen coordinates
		// directly.
		if(orthoMesh != null && orthoCam != null)
		{
			orthoCam.orthographicSize = Screen.height*0.5f;
			Vector3 oPos = new Vector3(Screen.width/2, Screen.height/2, -10);
			orthoCam.transform.position = oPos;
			orthoMeshObj.transform.localPosition = -oPos;
			Vector3[] verts = new Vector3[]{
				new Vector3(spriteRect.xMin,spriteRect.yMin,0),
				new Vector3(spriteRect.xMax,spriteRect.yMin,0),
				new Vector3(spriteRect.xMin,spriteRect.yMax,0),
				new Vector3(spriteRect.xMax,spriteRect.yMax,0),
			};
			
			Vector2 uvs = uvScale;
			// Crop samples only size's share of the texture: a 128-wide item on a 512-wide texture
			// with uvScale 1 samples u from 0 to 0.25.
			if(sizeMode == GuiItemSizeMode.Crop)
			{
				uvs.x *= size.x/texture.width;
				uvs.y *= size.y/texture.height;
			}
			
			Vector2[] uv = new Vector2[]{
				new Vector2(uvOffset.x,uvOffset.y),
				new Vector2(uvOffset.x+uvs.x,uvOffset.y),
				new Vector2(uvOffset.x,uvOffset.y+uvs.y),
				new Vector2(uvOffset.x+uvs.x,uvOffset.y+uvs.y),
			};
			
			
			orthoMesh.uv = uv;
			
			orthoMesh.vertices = verts;
			orthoMesh.RecalculateBounds();
			orthoMeshObj.GetComponent<MeshFilter>().mesh = orthoMesh;
			if(texture != null)
				orthoMeshObj.renderer.material = GetOrthoMaterial(texture);
		}
		
		lastScreenSize = new Vector2(Screen.width, Screen.height);
	

		
	}
	/// <summary>
	/// Recomputes layout on every GUI event so resizes and inspector edits show at once, then draws
	/// at the item's GUI.depth.
	/// </summary>
	void OnGUI()
	{
		if(Application.isEditor)
			UpdateSettings();
		
		GUI.depth = depth;
		
		UpdateSettings();
		
		lastScreenSize = new Vector2(Screen.width, Screen.height);	
		DrawContent(spriteRect);
	}
	
	
	/// <summary>
	/// Tint and matrix are swapped in for this draw only and restored afterward, so other OnGUI
	/// code is unaffected. Text is drawn in both modes, while the texture is drawn only in OnGUI
	/// mode because the quad shows it otherwise.
	/// </summary>
	void DrawContent(Rect rect){
		
		Color oldCol = GUI.color;
		GUI.color = tint;
		
		Matrix4x4 oldMatrix = GUI.matrix;
		GUI.matrix = matrix;
		
		if(texture != null && mode == GUIMode.OnGUI)
			GUI.DrawTexture(rect, texture);
		
		if(text != null)
			GUI.Label(rect, text, style);
				
		// Overlays a translucent checkerboard to show the rect's bounds.
		if(revealRect && revealRectTexture != null)
		{
			GUI.DrawTexture(rect, revealRectTexture);
		}
		
		
		GUI.matrix = oldMatrix;
		GUI.color = oldCol;
		
	}
	
	/// <summary>
	/// Pointer handling runs only while a texture is set, so text-only items never fire actions.
	/// </summary>
	void Update()
	{
		if(texture != null)
			UpdateMouseEvents();
	}
	
	bool createdOrthoMesh = false;

	static Camera orthoCam;
	

	/// <summary>
	/// Kept between frames so Up fires on the first frame a press ends while the pointer is inside
	/// the rect; it is cleared only inside the rect.
	/// </summary>
	bool mouseWasDown;
	
	/// <summary>
	/// The pointer position comes from the real mouse, then from the first touch inside the rect,
	/// which also sets the pressed state (an ended touch counts as released). Inside the rect this
	/// fires Enter once on entry, Over every frame, Down on every pressed frame and Up once on
	/// release. Leaving fires Exit and restores the base texture if a rollover exists.
	/// </summary>
	void UpdateMouseEvents()
	{
		if(useRealMouse)
		{
			mouse = Input.mousePosition;
			
		}
		
		bool mouseDowned = Input.GetMouseButton(0);	
		
		if(XInput.touchCount > 0)
		{
			foreach(XTouch t in XInput.touches)
			{
				Vector3 touchPos = t.position;
				DebugX.DrawMarker(touchPos,Color.red,5);
				if(gameObject.name=="Accel Button")
					Debug.Log (spriteRect+ " : "+touchPos);
				if(spriteRect.Contains(touchPos))
				{
					mouse = touchPos;
					if(t.phase == TouchPhase.Ended)
					{
						mouseDowned = false;
					}else{
						
						mouseDowned = true;
					}
					Debug.Log ("Detected Touch finger "+t.fingerId+" down: "+mouseDowned+" : "+gameObject.name);
					break;
				}
			}
		}
		
		
			// A held key fires Down on every frame it is down, whatever the pointer is doing.
			if(keyPress != string.Empty)
			if(Input.GetKey(keyPress))
				ProcessAction(MouseAction.Down);
		
		if(spriteRect.Contains(mouse)){			//If mouse is within rect
			
			if(includeForCurrentlyOver)
				currentlyOver = this;
			
			if(!within)							//If it's just entered..
			{
				within = true;
				if(rolloverTexture != null)	//..show rollover texture
					texture = rolloverTexture;
				ProcessAction(MouseAction.Enter);	//..handle 'enter' actions
			}			
			
			
			ProcessAction(MouseAction.Over);	//mouse is definitely over - handle 'over' actions	
			
			
			if(mouseDowned) //if mouse is pressed..
			{
				if(actions.Length>0)
					ProcessAction(MouseAction.Down); //actions go off when the input is pressed
				
				mouseWasDown = true; //remember the press so the release can be detected with XInput
			}
			
				if(mouseWasDown&&!mouseDowned){ //if the mouse was down and now it's not, the input has been released
					ProcessAction(MouseAction.Up);
					mouseWasDown = false;
				}
				
		
		}
		else{
			
			if(within)							//if it's just left..
			{
				if(currentlyOver == this)
					currentlyOver = null;
				within = false;
				if(rolloverTexture != null)	//..restore mouse out texture
					texture = originalTexture;
				ProcessAction(MouseAction.Exit);	//..do mouse out action
			}
		}
	}
	
	/// <summary>
	/// Sends each action whose trigger matches, in array order, to its target by SendMessage with
	/// the stored value; several actions can fire for one event.
	/// </summary>
	public void ProcessAction(MouseAction actionType)
	{
		foreach(GuiAction action in actions){
			
			if(action.onMouse == actionType){
				
				action.target.SendMessage(action.function, action.value);
			}
		}
	}
	
	/// <summary>
	/// Created on first use as an 8x8 texture of alternating translucent dark and light cells, e.g.
	/// cell (0,0) dark and (0,1) light. It is rebuilt after OnDisable destroys it in the editor.
	/// </summary>
	static Texture2D revealRectTexture{
		get {
			if(_revealRectTexture == null)
			{
				_revealRectTexture = new Texture2D(8,8);
				Color[] cols = new Color[64];
				int ind =0;
				Color dark = new Color(0,0,0,0.6f);
				Color white = new Color(1,1,1,0.6f);
				for(int i=0; i< 8; i++)
				for(int j=0; j< 8; j++)
				{
					cols[ind++] = (i+j)%2==0?dark:white;
				}
				_revealRectTexture.SetPixels(cols);
				_revealRectTexture.Apply();
			}
			return _revealRectTexture;
		}
	}
}
