// The two scenes, built the way their scene files would hold them by one generic rule: a root
// object per scene behaviour; every null public field of a component, GameObject or Transform type
// gets a child object named after the field (a scene behaviour or camera already in the scene is
// linked instead); a Prefab field gets an inactive template carrying its behaviour; each panel
// behaviour sits on its SceneMain.TransformPanel* object; each Button* method gets a child button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	static readonly Assembly Game = typeof(SceneMain).Assembly;

	// Panel behaviour -> the SceneMain field of the object it sits on.
	static readonly Dictionary<Type, string> PanelObjects = new Dictionary<Type, string>
	{
		{ typeof(PacksBehaviour), "TransformPanelMainPacks" },
		{ typeof(OptionsBehaviour), "TransformPanelMainOptions" },
		{ typeof(GoalList), "TransformPanelMainGoals" },
		{ typeof(CreditsBehaviour), "TransformPanelMainCredits" },
		{ typeof(HelpBehaviour), "TransformPanelMainHelp" },
		{ typeof(LoadingGameBehaviour), "TransformPanelMainLoadingGame" },
		{ typeof(ShareListBehaviour), "TransformPanelMainShare" },
		{ typeof(StartupBehaviour), "TransformPanelMainStartup" },
		{ typeof(GameMenuBehaviour), "TransformPanelBarGameMenu" },
		{ typeof(PuzzleMenuBehaviour), "TransformPanelBarPuzzleMenu" },
		{ typeof(FinishedMenuBehaviour), "TransformPanelBarFinishedMenu" },
		{ typeof(MessageBoxBehaviour), "TransformPanelMessageBox" },
		{ typeof(PopupMessageBehaviour), "TransformPanelPopupMessage" },
		{ typeof(PopupProgressBehaviour), "TransformPanelPopupProgress" },
		{ typeof(StarsBehaviour), "TransformPanelStars" },
		{ typeof(NorvitiaAdBanner), "TransformPanelNorvitiaAdBanner" },
		{ typeof(NorvitiaAdInterstitial), "TransformPanelNorvitiaAdInterstitial" },
	};

	// Prefab fields whose behaviour the name does not give.
	static readonly Dictionary<string, Type> PrefabTypes = new Dictionary<string, Type>
	{
		{ "PrefabPiece", typeof(PuzzlePiece) },
		{ "PrefabPlatformiOS", typeof(PlatformIosBehaviour) },
		{ "PrefabPackPremiumGroupHeader", typeof(PackGroupHeader) },
		{ "PrefabPackManageHeader", typeof(PackHeader) },
		{ "PrefabPackProgress", typeof(PackItem) },
	};

	static List<Component> scene;
	static GameObject sceneMainObject;

	public static void BuildSceneLoad()
	{
		Build(typeof(SceneLoad), typeof(SceneLoadCode));
	}

	public static void BuildSceneMain()
	{
		Build(typeof(SceneMain), typeof(NorvitiaNetwork), typeof(NorvitiaExceptionHandler), typeof(NorvitiaAdmobEvents),
			typeof(NorvitiaChartboostEvents), typeof(NorvitiaApplovinEvents), typeof(NorvitiaEtceteraEvents), typeof(NorvitiaUnityAnalytics));
	}

	static void Build(params Type[] roots)
	{
		scene = new List<Component>();
		List<GameObject> rootObjects = new List<GameObject>();
		foreach (Type type in roots)
		{
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			rootObjects.Add(go);
			scene.Add(go.AddComponent(type));
		}
		sceneMainObject = rootObjects[0];
		for (int i = 0; i < scene.Count; i++)
		{
			Fill(scene[i]);
		}
		Hand.Set(scene);
		for (int i = 0; i < scene.Count; i++)
		{
			Fill(scene[i]);
		}
		foreach (Component component in scene.Where(c => c.GetType().Assembly == Game).ToList())
		{
			AddButtons(component);
		}
		foreach (tk2dUIScrollableArea area in scene.OfType<tk2dUIScrollableArea>())
		{
			area.contentContainer = area.contentContainer ?? Child(area.transform, "contentContainer");
			area.scrollBar = area.scrollBar ?? Child(area.transform, "scrollBar").AddComponent<tk2dUIScrollbar>();
		}
		foreach (tk2dBaseSprite sprite in scene.OfType<tk2dBaseSprite>().Where(s => s.Collection == null))
		{
			sprite.SetSprite(Placeholders.Main(), 0);
		}
		foreach (GameObject go in rootObjects)
		{
			go.SetActive(true);
		}
	}

	static void Fill(Component component)
	{
		Type type = component.GetType();
		if (type.Assembly != Game)
		{
			return;
		}
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields hidden from the inspector are set by the code, never in a scene.
			if (field.IsDefined(typeof(HideInInspector), true))
			{
				continue;
			}
			object value = field.GetValue(component);
			if (value != null && !(value is UnityEngine.Object existing && existing == null))
			{
				continue;
			}
			object made = Make(component, field);
			if (made != null)
			{
				field.SetValue(component, made);
			}
		}
	}

	// A button for each Button* method, on the behaviour's own Go<Button> object where it has one,
	// unless a button already sends that message.
	static void AddButtons(Component component)
	{
		Type type = component.GetType();
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (!method.Name.StartsWith("Button") || method.GetParameters().Length != 0)
			{
				continue;
			}
			string bare = "Go" + method.Name.Substring("Button".Length);
			GameObject button = type.GetFields().Where(f => f.FieldType == typeof(GameObject)
				&& (f.Name.StartsWith("Go" + method.Name) || f.Name == bare)).Select(f => f.GetValue(component) as GameObject).FirstOrDefault();
			if ((button == null || button.GetComponent<tk2dUIItem>() == null)
				&& !scene.OfType<tk2dUIItem>().Any(i => i.sendMessageTarget == component.gameObject && i.SendMessageOnClickMethodName == method.Name))
			{
				Button(button ?? Child(component.transform, method.Name), component, method.Name);
			}
		}
	}

	static object Make(Component owner, FieldInfo field)
	{
		Type type = field.FieldType;
		string name = field.Name;
		if (name.StartsWith("Prefab") && (type == typeof(GameObject) || type == typeof(Transform)))
		{
			GameObject template = Child(owner.transform, name);
			template.SetActive(false);
			Type behaviour = PrefabBehaviour(name);
			if (behaviour != null)
			{
				Component made = template.AddComponent(behaviour);
				scene.Add(made);
			}
			return type == typeof(GameObject) ? (object)template : template.transform;
		}
		if (type.IsArray && type.GetArrayRank() == 1)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type == typeof(Material))
		{
			return new Material(Shader.Find("tk2d/BlendVertexColor")) { name = name };
		}
		if (type == typeof(GameObject))
		{
			return Child(owner.transform, name);
		}
		if (type == typeof(Transform))
		{
			return Child(owner.transform, name).transform;
		}
		if (type == typeof(tk2dBaseSprite))
		{
			type = typeof(tk2dSprite);
		}
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(NorvitiaPanel)
			|| typeof(tk2dSpriteCollectionData).IsAssignableFrom(type))
		{
			return null;
		}
		// A scene behaviour that SceneMain holds is the scene's only live one (a prefab template's is
		// not); others are made per field.
		bool shared = (type.Assembly == Game && typeof(SceneMain).GetFields().Any(f => f.FieldType == type)) || typeof(Camera).IsAssignableFrom(type) || type == typeof(tk2dCamera) || type == typeof(DragRecognizer);
		if (shared)
		{
			Component found = scene.FirstOrDefault(c => type.IsInstanceOfType(c) && !InTemplate(c.transform));
			if (found != null)
			{
				return found;
			}
		}
		// The scene's camera is a tk2dCamera (which brings its Camera), standing back from the board.
		if (type == typeof(Camera))
		{
			tk2dCamera camera = Child(owner.transform, name).AddComponent<tk2dCamera>();
			camera.transform.localPosition = new Vector3(0, 0, -10);
			scene.Add(camera);
			scene.Add(camera.GetComponent<Camera>());
			return camera.GetComponent<Camera>();
		}
		// The scene's own behaviours hang from the scene root, whoever names them first.
		Transform parent = shared && type.Assembly == Game ? sceneMainObject.transform : owner.transform;
		if (PanelObjects.TryGetValue(type, out string panelField))
		{
			SceneMain main = sceneMainObject.GetComponent<SceneMain>();
			FieldInfo panel = typeof(SceneMain).GetField(panelField);
			Transform panelTransform = (Transform)panel.GetValue(main);
			if (panelTransform == null)
			{
				panelTransform = Child(sceneMainObject.transform, panelField).transform;
				panel.SetValue(main, panelTransform);
			}
			Component onPanel = panelTransform.gameObject.AddComponent(type);
			scene.Add(onPanel);
			return onPanel;
		}
		Component child = Child(parent, name).AddComponent(type);
		scene.Add(child);
		return child;
	}

	static bool InTemplate(Transform t)
	{
		return t != null && ((t.name.StartsWith("Prefab") && !t.gameObject.activeSelf) || InTemplate(t.parent));
	}

	static Type PrefabBehaviour(string fieldName)
	{
		if (PrefabTypes.TryGetValue(fieldName, out Type known))
		{
			return known;
		}
		string name = fieldName.Substring("Prefab".Length);
		return Game.GetType(name) ?? Game.GetType(name + "Behaviour");
	}

	public static void Button(GameObject go, Component target, string method)
	{
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = method;
		scene.Add(item);
	}

	public static T Add<T>(Transform parent, string name) where T : Component
	{
		T made = Child(parent, name).AddComponent<T>();
		scene.Add(made);
		return made;
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}
}
