/*
 * Visual-effect scripts are checked in a simulated engine: hero palette colours on procedural
 * materials, matcap choice by hero or map element, mesh and atlas combining onto one skeleton,
 * time-driven material and colour animators, blinking, and small-screen fallbacks. Small builders
 * make parented objects, named materials, single-colour textures and one-triangle meshes. Each
 * test sets up objects, advances frames with EngineHost.Step or StepSeconds, then reads back
 * materials, meshes and the host's error list. Atlas tests tell parts apart by each texture's red
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LookTests : GameTest
{
	static GameObject Child(GameObject aParent, string aName)
	{
		// Zero local position makes the child share its parent's origin, so vertex positions in
		// the combining tests can be worked out from the hierarchy alone.
		GameObject lChild = new GameObject(aName);
		lChild.transform.parent = aParent.transform;
		lChild.transform.localPosition = Vector3.zero;
		return lChild;
	}

	static Material Mat(string aName, string aShader = "Toa")
	{
		// The shader is looked up by name, and "Toa" is the default; the matcap test passes
		// "MatCap" or "MatCap_Transparent" because the chosen matcap texture depends on it.
		Material lMat = new Material(Shader.Find(aShader));
		lMat.name = aName;
		return lMat;
	}

	static Texture2D Tex(byte aRed)
	{
		Texture2D lTex = new Texture2D(4, 4);
		// Every one of the 16 pixels has the same red value, so any atlas pixel inside this
		// texture's region reads back as aRed; the atlas asserts rely on this.
		lTex.SetPixels32(Enumerable.Repeat(new Color32(aRed, 0, 0, 255), 16).ToArray());
		return lTex;
	}

	static Mesh Tri(params BoneWeight[] aWeights)
	{
		Mesh lMesh = new Mesh();
		lMesh.vertices = new[] { Vector3.zero, new Vector3(1f, 0f, 0f), Vector3.up };
		// All three UVs sit at the texture centre, so after a part's UVs are remapped into the
		// atlas they still point at the middle of that part's own region and never at a border
		// shared with another part.
		lMesh.uv = new[] { new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f) };
		// With no weights passed the array is empty, which is how the static sword and shield
		// meshes are built.
		lMesh.boneWeights = aWeights;
		return lMesh;
	}

	static SkinnedMeshRenderer Skin(GameObject aObject, Texture2D aTex, Transform[] aBones, params BoneWeight[] aWeights)
	{
		SkinnedMeshRenderer lSkin = aObject.AddComponent<SkinnedMeshRenderer>();
		lSkin.sharedMesh = Tri(aWeights);
		// One identity bind pose per bone keeps the bone and bind-pose arrays the same length.
		lSkin.sharedMesh.bindposes = aBones.Select(b => Matrix4x4.identity).ToArray();
		lSkin.bones = aBones;
		lSkin.material = Mat("Skin");
		lSkin.material.mainTexture = aTex;
		return lSkin;
	}

	[Fact]
	public void HeroColoursComeFromTheShippedPaletteAndPartsWaitForTheBake()
	{
		ProceduralMaterial lMat = new ProceduralMaterial(Shader.Find("Substance"));
		GameObject lPart = new GameObject("Part");
		lPart.AddComponent<MeshRenderer>().sharedMaterial = lMat;
		HeroColorable lColorable = lPart.AddComponent<HeroColorable>();
		lColorable.m_WantedColor = GameEnums.HEROES.GALI_WATER;
		// The first frame applies the wanted hero's palette to the procedural material's "Color1".
		EngineHost.Step();
		Assert.Equal(new Color(0.05f, 0.30f, 0.80f, 1f), lMat.GetProceduralColor("Color1"));

		// The special heroes reuse the base palettes; the change is seen on the next Update.
		lColorable.m_WantedColor = GameEnums.HEROES.KOPAKA_ICE_SPECIAL;
		EngineHost.Step();
		Assert.Equal(new Color(0.70f, 0.72f, 0.78f, 1f), lMat.GetProceduralColor("Color3"));

		// Starting a colour update leaves the colorable processing, which is what the handler
		// below waits on.
		lColorable.UpdateSubstanceColor();
		Assert.True(lColorable.IsProcessing());
		GameObject lPopup = new GameObject("Popup");
		lPart.AddComponent<SubstanceProcessHandler>().WaitForProcessDoneThenSetParent(lPopup.transform);
		// The asserts expect the parent to stay unset for two frames and to be set on the third.
		EngineHost.Step(2);
		Assert.Null(lPart.transform.parent);
		EngineHost.Step();
		Assert.Same(lPopup.transform, lPart.transform.parent);
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(false, "Ice")]
	[InlineData(true, "Ruin")]
	public void MatCapsFollowTheHeroOutOfGameAndTheMapInGame(bool aInGame, string aElement)
	{
		// Out of game the matcap follows the hero's element, so Kopaka gives "Ice"; in game it
		// follows the map element, so RUINED_CITY gives "Ruin".
		LaunchManagers();
		ApplicationManager.Instance.m_IsInGame = aInGame;
		PlayerProfileManager.Instance.m_CurrentMapElement = GameEnums.ELEMENTS.RUINED_CITY;
		GameObject lPrefab = new GameObject("Master_Ice_HighArm_L");
		lPrefab.AddComponent<MeshRenderer>().sharedMaterial = Mat("Glass", "MatCap_Transparent");
		// Registered under the path the customization handler loads from, so this stands in for
		// the hero's left high-arm part.
		EngineHost.AddAsset("Prefabs/CustomizableParts/Master_Ice_HighArm_L", lPrefab);
		GameObject lHero = new GameObject("Kopaka");
		lHero.AddComponent<ToaFXHandler>().m_HeroType = GameEnums.HEROES.KOPAKA_ICE;
		CustomizationHandler lHandler = lHero.AddComponent<CustomizationHandler>();
		lHandler.m_HeroType = GameEnums.HEROES.KOPAKA_ICE;
		// Each anchor gets a child named after its part suffix, giving the handler somewhere to
		// place the loaded part.
		lHandler.m_CustoAnchorList.ForEach(a => a.m_Anchor = Child(lHero, a.m_PartAppend).transform);
		MeshRenderer lBody = Child(lHero, "Body").AddComponent<MeshRenderer>();
		lBody.material = Mat("Body", "MatCap");

		EngineHost.Step();

		// Only the registered prefab has a renderer under an anchor, so this finds the instanced
		// arm; its transparent shader must get the _Transparent matcap while the opaque body gets
		// _Opaque.
		Renderer lArm = lHandler.m_CustoAnchorList[4].m_Anchor.gameObject.GetComponentInChildren<Renderer>();
		Assert.Equal("MatCap_" + aElement + "_Transparent", lArm.material.GetTexture("_MatCap").name);
		Assert.Equal("MatCap_" + aElement + "_Opaque", lBody.material.GetTexture("_MatCap").name);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AvatarBuilderCombinesPartsOntoOneSkeletonWithOneAtlas()
	{
		GameObject lAvatar = new GameObject("Avatar");
		// The avatar is moved off the origin so the test can tell whether combined vertices are
		// stored in avatar space rather than world space.
		lAvatar.transform.position = new Vector3(2f, 0f, 0f);
		GameObject lRoot = Child(lAvatar, "Root");
		GameObject lHand = Child(lRoot, "Hand");
		lHand.transform.localPosition = Vector3.up;
		BoneWeight lOnRoot = new BoneWeight { boneIndex0 = 0 };
		BoneWeight lOnHand = new BoneWeight { boneIndex0 = 1 };
		// Body vertices are weighted Root, Hand, Hand and its texture is red 10.
		SkinnedMeshRenderer lBody = Skin(Child(lAvatar, "Body"), Tex(10), new[] { lRoot.transform, lHand.transform }, lOnRoot, lOnHand, lOnHand);
		GameObject lSword = Child(lHand, "Sword");
		lSword.AddComponent<MeshFilter>().mesh = Tri();
		lSword.AddComponent<MeshRenderer>().material = Mat("Steel");
		lSword.GetComponent<MeshRenderer>().material.mainTexture = Tex(20);
		// A part prefab instance with its own copy of the skeleton, bound by bone name.
		GameObject lHelmetPart = new GameObject("HelmetPart");
		GameObject lOwnHand = Child(Child(lHelmetPart, "Root"), "Hand");
		// The helmet is skinned only to its own copy of Hand; default weights use bone 0, that
		// copy, so the builder must rebind it to the avatar's Hand by name.
		Skin(Child(lHelmetPart, "Helmet"), Tex(30), new[] { lOwnHand.transform }, new BoneWeight(), new BoneWeight(), new BoneWeight());
		AvatarBuilder lBuilder = new GameObject("Builder").AddComponent<AvatarBuilder>();
		lBuilder.m_MainObject = lAvatar;
		lBuilder.m_ObjectMeshToCombine = new List<GameObject> { lSword, lHelmetPart.transform.Find("Helmet").gameObject };

		// Combining takes several frames; three are stepped before reading results.
		EngineHost.Step(3);

		Mesh lMesh = lBody.sharedMesh;
		Transform[] lBones = lBody.bones;
		Texture2D lAtlas = (Texture2D)lBody.material.mainTexture;
		Color32[] lPixels = lAtlas.GetPixels32();
		Assert.Equal("CombinedMesh", lMesh.name);
		// Three triangles of three vertices each. The order is sword, helmet, body, so indices 0,
		// 3 and 6 are the first vertex of each part.
		Assert.Equal(9, lMesh.vertices.Length);
		// Sword vertex 0 is at the Hand's world point (2,1,0); taken relative to the avatar at
		// (2,0,0) it becomes (0,1,0), which equals Hand's local position because Root sits at
		// zero.
		Assert.Equal(lHand.transform.localPosition, lMesh.vertices[0]);
		// The static sword is weighted to Hand, its parent bone. The helmet is rebound to Hand.
		// The body keeps Root then Hand for its vertices 0 and 1, which land at 6 and 7.
		Assert.Equal(new[] { "Hand", "Hand", "Root", "Hand" }, new[] { 0, 3, 6, 7 }.Select(i => lBones[lMesh.boneWeights[i].boneIndex0].name));
		// Every bone belongs to the avatar's hierarchy, so none of the helmet part's own bones
		// survive.
		Assert.All(lBones, b => Assert.Same(lAvatar, b.root.gameObject));
		// Each part's vertices sample that part's own texture in the atlas.
		Assert.Equal(new byte[] { 20, 30, 10 }, new[] { 0, 3, 6 }.Select(i => lPixels[(int)(lMesh.uv[i].y * lAtlas.height) * lAtlas.width + (int)(lMesh.uv[i].x * lAtlas.width)].r));
		// Unity's overloaded equality makes destroyed objects compare equal to null; the whole
		// helmet part is destroyed, not only the Helmet child that was listed.
		Assert.True(lSword == null && lHelmetPart == null);
		Assert.True(lBody.gameObject.activeSelf);
		Assert.False(lBody.sharedMaterial == null);
		Assert.Equal("Avatar", lAvatar.name);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HeroBatchingCombinesTheHerosMeshesOntoItsSkeletonWithOneAtlas()
	{
		GameObject lHero = new GameObject("Hero");
		GameObject lRoot = Child(lHero, "Root");
		GameObject lHand = Child(lRoot, "Hand");
		BoneWeight lOnRoot = new BoneWeight { boneIndex0 = 0 };
		SkinnedMeshRenderer lBody = Skin(Child(lHero, "Body"), Tex(10), new[] { lRoot.transform, lHand.transform }, lOnRoot, lOnRoot, lOnRoot);
		// The parts are created after Body, and the combined order below puts them first.
		foreach (GameObject lPart in new[] { Child(lHand, "Sword"), Child(lRoot, "Shield") })
		{
			lPart.AddComponent<MeshFilter>().mesh = Tri();
			lPart.AddComponent<MeshRenderer>().material = Mat("Steel");
			// The red value is the name length times 5: "Sword" gives 25, "Shield" gives 30.
			lPart.GetComponent<MeshRenderer>().material.mainTexture = Tex((byte)(lPart.name.Length * 5));
		}

		lHero.AddComponent<HeroBatching>().ComputeBatching();
		EngineHost.Step(3);

		Mesh lMesh = lBody.sharedMesh;
		Texture2D lAtlas = (Texture2D)lBody.sharedMaterial.mainTexture;
		Color32[] lPixels = lAtlas.GetPixels32();
		Assert.True(lHero.activeSelf && lBody.gameObject.activeSelf && lBody.sharedMaterial != null);
		Assert.Equal(9, lMesh.vertices.Length);
		// The hero's bone array is kept as it was, not rebuilt.
		Assert.Equal(new[] { lRoot.transform, lHand.transform }, lBody.bones);
		// Sword vertices go to Hand and shield vertices to Root, the parent bone of each part; the
		// body's first vertex stays on Root.
		Assert.Equal(new[] { "Hand", "Root", "Root" }, new[] { 0, 3, 6 }.Select(i => lBody.bones[lMesh.boneWeights[i].boneIndex0].name));
		Assert.Equal(new byte[] { 25, 30, 10 }, new[] { 0, 3, 6 }.Select(i => lPixels[(int)(lMesh.uv[i].y * lAtlas.height) * lAtlas.width + (int)(lMesh.uv[i].x * lAtlas.width)].r));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void HeroBatchingKeepsTheHeroAndItsBonesAndSkipsAPartItCannotPack()
	{
		// Two skinned parts right under the hero, ahead of its skeleton and of a sword in its hand.
		GameObject lHero = new GameObject("Hero");
		// Body and Cape are created before Root, so here the body comes first in the combined
		// mesh.
		GameObject lBodyObject = Child(lHero, "Body");
		GameObject lCapeObject = Child(lHero, "Cape");
		GameObject lRoot = Child(lHero, "Root");
		GameObject lHand = Child(lRoot, "Hand");
		BoneWeight lOnRoot = new BoneWeight { boneIndex0 = 0 };
		SkinnedMeshRenderer lBody = Skin(lBodyObject, Tex(10), new[] { lRoot.transform, lHand.transform }, lOnRoot, lOnRoot, lOnRoot);
		// The cape's texture is neither 2D nor procedural, so it is left out of the atlas and the mesh.
		Skin(lCapeObject, Tex(40), new[] { lHand.transform }, lOnRoot, lOnRoot, lOnRoot).material.mainTexture = new Texture();
		GameObject lSword = Child(lHand, "Sword");
		lSword.AddComponent<MeshFilter>().mesh = Tri();
		lSword.AddComponent<MeshRenderer>().material = Mat("Steel");
		lSword.GetComponent<MeshRenderer>().material.mainTexture = Tex(25);

		lHero.AddComponent<HeroBatching>().ComputeBatching();
		EngineHost.Step(3);

		Mesh lMesh = lBody.sharedMesh;
		Texture2D lAtlas = (Texture2D)lBody.sharedMaterial.mainTexture;
		Color32[] lPixels = lAtlas.GetPixels32();
		// Skinned objects and bones under the hero must not be destroyed as parts are, since the
		// result lives on them.
		Assert.False(lHero == null || lRoot == null || lHand == null || lBody == null);
		Assert.True(lHero.activeSelf && lBody.gameObject.activeSelf);
		// Only body and sword are packed: 2 triangles times 3 vertices gives 6.
		Assert.Equal(6, lMesh.vertices.Length);
		Assert.Equal(new[] { "Root", "Hand" }, new[] { 0, 3 }.Select(i => lBody.bones[lMesh.boneWeights[i].boneIndex0].name));
		Assert.Equal(new byte[] { 10, 25 }, new[] { 0, 3 }.Select(i => lPixels[(int)(lMesh.uv[i].y * lAtlas.height) * lAtlas.width + (int)(lMesh.uv[i].x * lAtlas.width)].r));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MaterialAndColourAnimatorsFollowSimulatedTime()
	{
		// Opaque black at 0 fades to fully transparent white at 1.
		Gradient lFade = new Gradient();
		lFade.SetKeys(new[] { new Color(0f, 0f, 0f, 1f), new Color(1f, 1f, 1f, 0f) }, new[] { 0f, 1f });
		MeshRenderer lOffset = new GameObject("Lava").AddComponent<MeshRenderer>();
		lOffset.material = Mat("Lava");
		lOffset.gameObject.AddComponent<AnimateMaterialOffset>().axisSpeed = new Vector2(1f, 0.5f);
		MeshRenderer lSet = new GameObject("Glow").AddComponent<MeshRenderer>();
		lSet.material = Mat("Glow");
		AnimateSetFloat lSetFloat = lSet.gameObject.AddComponent<AnimateSetFloat>();
		lSetFloat.meshRendererObject = lSet.gameObject;
		lSetFloat.floatToChange = "_Power";
		MeshRenderer lOverTime = new GameObject("Burn").AddComponent<MeshRenderer>();
		lOverTime.material = Mat("Burn");
		// Deactivating before AddComponent holds back Awake and OnEnable until reactivation, so
		// the fields set below are in place when the script first runs.
		lOverTime.gameObject.SetActive(false);
		SetFloatOverTime lFloat = lOverTime.gameObject.AddComponent<SetFloatOverTime>();
		lFloat.nameOfFloat = "_Cut";
		lFloat.startDelay = 0.5f;
		lOverTime.gameObject.SetActive(true);
		MeshRenderer lColour = new GameObject("Flash").AddComponent<MeshRenderer>();
		lColour.material = Mat("Flash");
		lColour.gameObject.SetActive(false);
		MainColorOverTime lMain = lColour.gameObject.AddComponent<MainColorOverTime>();
		lMain.colorOverLife = lFade;
		lMain.life = 2f;
		lColour.gameObject.SetActive(true);
		GameObject lSmoke = new GameObject("Smoke");
		lSmoke.AddComponent<MeshFilter>().mesh = Tri();
		lSmoke.GetComponent<MeshFilter>().mesh.colors = Enumerable.Repeat(new Color(0.2f, 0.4f, 0.6f, 1f), 3).ToArray();
		lSmoke.AddComponent<VertexColorOverTime>().colorOverLife = lFade;
		GameObject lFan = new GameObject("Fan");
		lFan.AddComponent<AutoRotate>().rotation = new Vector3(0f, 90f, 0f);
		GameObject lIntro = new GameObject("Intro");
		lIntro.AddComponent<Animation>();
		lIntro.AddComponent<AnimationDelay>().delay = 0.6f;

		// The animation delay is 0.6 s, so nothing has played at 0.5 s and it has played once by
		// 1.0 s.
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(0, lIntro.GetComponent<Animation>().playCount);
		EngineHost.StepSeconds(0.5f);

		float lTime = Time.time;
		Assert.Equal(1f, lTime, 3);
		// The offset is elapsed time times axis speed: at 1 s, (1, 0.5).
		Assert.Equal(new Vector2(lTime, lTime * 0.5f), lOffset.material.GetTextureOffset("_MainTex"));
		Assert.Equal(1f, lSet.material.GetFloat("_Power"), 0.04);
		// The start delay of 0.5 s leaves 0.5 s of animation at the 1 s mark, which the assert
		// reads as 0.5.
		Assert.Equal(0.5f, lOverTime.material.GetFloat("_Cut"), 0.04);
		// A life of 2 s puts 1 s at the gradient's midpoint, so red is halfway from 0 to 1.
		Assert.Equal(0.5f, lColour.material.color.r, 0.04);
		Color lVertex = lSmoke.GetComponent<MeshFilter>().mesh.colors[2];
		// The vertex's own green of 0.4 is kept while its alpha follows the fade to 0.
		Assert.Equal(0.4f, lVertex.g, 3);
		Assert.Equal(0f, lVertex.a, 0.04);
		// At 90 degrees per second on Y, one second gives 90 degrees.
		Assert.Equal(90f, lFan.transform.rotation.eulerAngles.y, 1);
		Assert.Equal(1, lIntro.GetComponent<Animation>().playCount);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AVertexColourEffectFreesItsOwnMeshWithItself()
	{
		Gradient lFade = new Gradient();
		lFade.SetKeys(new[] { Color.white, new Color(1f, 1f, 1f, 0f) }, new[] { 0f, 1f });
		GameObject lSmoke = new GameObject("Smoke");
		lSmoke.AddComponent<MeshFilter>().mesh = Tri();
		// This is the source object's mesh, which the clone starts out sharing.
		Mesh lShared = lSmoke.GetComponent<MeshFilter>().mesh;
		lShared.colors = Enumerable.Repeat(Color.white, 3).ToArray();
		lSmoke.AddComponent<VertexColorOverTime>().colorOverLife = lFade;
		GameObject lPuff = (GameObject)GameObject.Instantiate(lSmoke);

		EngineHost.Step();
		// After one frame the clone's effect has given it a mesh of its own, distinct from the
		// shared one.
		Mesh lOwn = lPuff.GetComponent<MeshFilter>().mesh;
		GameObject.Destroy(lPuff);
		EngineHost.Step();

		Assert.False(lOwn == lShared);
		// Destroying the clone also destroyed its own mesh, while the source's mesh survives.
		Assert.True(lOwn == null);
		Assert.False(lShared == null);
	}

	[Fact]
	public void ABlinkFlashesOnlyForTheTimeAsked()
	{
		GameObject lSpider = new GameObject("Spider");
		// Kept inactive while components are set up, so the blink script first runs with its
		// renderer list and colour already assigned.
		lSpider.SetActive(false);
		MeshRenderer lRenderer = lSpider.AddComponent<MeshRenderer>();
		lRenderer.material = Mat("Shell");
		lRenderer.material.color = Color.white;
		BlinkScript lBlink = lSpider.AddComponent<BlinkScript>();
		lBlink.m_TargetRenderers = new List<Renderer> { lRenderer };
		Color lRed = new Color(1f, 0f, 0f, 1f);
		lBlink.m_BlinkColor = lRed;
		lSpider.SetActive(true);

		// Each flash (0.05 s on, then the cool-down) takes 0.15 s of the 0.5 s: four flashes.
		lBlink.StartBlinking(0.5f, 0.1f);
		// Counts a flash already shown by StartBlinking itself; the loop then counts each change
		// from not-red to red.
		int lFlashes = lRenderer.material.color.Equals(lRed) ? 1 : 0;
		for (int i = 0; i < 60; i++)
		{
			bool lWasRed = lRenderer.material.color.Equals(lRed);
			EngineHost.Step();
			lFlashes += !lWasRed && lRenderer.material.color.Equals(lRed) ? 1 : 0;
		}
		Assert.Equal(4, lFlashes);
		// When the blink time is over, the renderer's colour is back to its white.
		Assert.Equal(Color.white, lRenderer.material.color);
	}

	[Theory]
	[InlineData(960, 640, true)]
	[InlineData(1024, 768, false)]
	public void SmallScreensDropObjectsAndSwapMaterials(int aWidth, int aHeight, bool aSmall)
	{
		// 960x640 is expected to count as a small screen and 1024x768 not.
		EngineHost.ScreenWidth = aWidth;
		EngineHost.ScreenHeight = aHeight;
		GameObject lReflection = new GameObject("Reflection");
		lReflection.AddComponent<IPhone4Remover>();
		MeshRenderer lWater = new GameObject("Water").AddComponent<MeshRenderer>();
		lWater.materials = new[] { Mat("Water"), Mat("Foam") };
		lWater.gameObject.AddComponent<IPhone4MaterialSwapper>().m_MaterialToSwap = new List<Material> { Mat("WaterLow") };

		EngineHost.Step();

		Assert.Equal(!aSmall, lReflection.activeSelf);
		// On a small screen the whole material array is replaced by the swap list, so two slots
		// become the single "WaterLow".
		Assert.Equal(aSmall ? new[] { "WaterLow" } : new[] { "Water", "Foam" }, lWater.materials.Select(m => m.name));
	}
}
