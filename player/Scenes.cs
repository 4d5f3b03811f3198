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
			object value = field.GetValue(component);
			if (value is UnityEngine.Object existing && existing != null)
			{
				continue;
			}
			object made = Make(component, field);
			if (made != null)
			{
				field.SetValue(component, made);
			}
		}
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (method.Name.StartsWith("Button") && method.GetParameters().Length == 0 && component.transform.Find(method.Name) == null)
				{
					GameObject button = Child(component.transform, method.Name);
					tk2dUIItem item = button.AddComponent<tk2dUIItem>();
					item.sendMessageTarget = component.gameObject;
					item.SendMessageOnClickMethodName = method.Name;
				}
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
		if (type == typeof(GameObject))
		{
			return Child(owner.transform, name);
		}
		if (type == typeof(Transform))
		{
			return Child(owner.transform, name).transform;
		}
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(NorvitiaPanel)
			|| typeof(tk2dSpriteCollectionData).IsAssignableFrom(type))
		{
			return null;
		}
		bool shared = type.Assembly == Game || typeof(Camera).IsAssignableFrom(type) || type == typeof(tk2dCamera) || type == typeof(DragRecognizer);
		if (shared)
		{
			Component found = scene.FirstOrDefault(c => type.IsInstanceOfType(c));
			if (found != null)
			{
				return found;
			}
		}
		Transform parent = owner.transform;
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

	static Type PrefabBehaviour(string fieldName)
	{
		if (PrefabTypes.TryGetValue(fieldName, out Type known))
		{
			return known;
		}
		string name = fieldName.Substring("Prefab".Length);
		return Game.GetType(name) ?? Game.GetType(name + "Behaviour");
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}
}
