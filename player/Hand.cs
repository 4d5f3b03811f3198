// What the scenes need beyond the generic rule, set by hand: the gesture recognizers that send their
// messages to SceneMain, and the lists that a job needs non-empty.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Hand
{
	// A text label on the object, localized by the given text ID.
	static void Label(GameObject go, string textId)
	{
		Scenes.Add<tk2dTextMesh>(go.transform, "Label").gameObject.AddComponent<TextBehavior>().TextID = textId;
	}

	public static void Set(List<Component> scene)
	{
		SceneMain main = scene.OfType<SceneMain>().FirstOrDefault();
		if (main == null)
		{
			return;
		}
		Object.Destroy(main.FingerGesturesDragRecognizer.gameObject);
		main.FingerGesturesDragRecognizer = main.gameObject.AddComponent<DragRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>().RequiredTaps = 2;
		main.gameObject.AddComponent<PinchRecognizer>();

		main.TransformPanelMainStartup.gameObject.SetActive(false);
		main.TransformPanelMessageBox.gameObject.SetActive(false);
		main.TransformPanelPopupMessage.gameObject.SetActive(false);
		main.TransformPanelPopupProgress.gameObject.SetActive(false);
		// A piece carries its sprite and collider on its root, tagged for the piece raycasts.
		Puzzle puzzle = main.ThePuzzle;
		PuzzlePiece piece = puzzle.PrefabPiece.GetComponent<PuzzlePiece>();
		piece.SpritePiece = piece.gameObject.AddComponent<tk2dSprite>();
		piece.TheCollider = piece.gameObject.AddComponent<BoxCollider>();
		piece.gameObject.tag = "Piece";
		puzzle.PrefabPieceShadow.gameObject.AddComponent<tk2dSprite>();

		Tutorial tutorial = main.TheTutorial;
		tutorial.LabelTutorialMessage.transform.parent = tutorial.GoTutorialMessage.transform;
		tutorial.LabelTutorialMessageShadow.transform.parent = tutorial.GoTutorialMessage.transform;
		tutorial.GoTutorialMessage.SetActive(false);

		StartupBehaviour startup = main.TheStartupBehaviour;
		startup.LabelTutorialMessage.gameObject.AddComponent<TextBehavior>().TextID = "TUTORIAL TOUCH";
		startup.LabelTutorialMessage.gameObject.SetActive(false);
		startup.ButtonTutorialMessage.SetActive(false);
		Scenes.Button(startup.ButtonTutorialMessage, startup, "ButtonTutorialTouch");
		Label(main.TheStartupBehaviour.GoButtonPlay, "PLAY PUZZLE");
		Scenes.Button(main.TheStartupBehaviour.GoButtonPlay, main.TheGameMenuBehaviour, "ButtonPuzzles");
		main.SpriteCollectionMain = Placeholders.Main();
		main.ScDataBackground = Placeholders.Collection("ScBackground-01", 1024, 768, "ScBackground-01");
		main.SpriteBackground.SetSprite(main.ScDataBackground, 0);
		main.TheMusicPlayer.Songs = new AudioClip[] { Placeholders.Clip("Song-1", 150), Placeholders.Clip("Song-2", 120), Placeholders.Clip("Song-3", 90) };
		main.TheSoundCore.AudioSources = Enumerable.Range(1, 3).Select(i => Scenes.Add<AudioSource>(main.TheSoundCore.transform, "AudioSource" + i)).ToArray();
		PacksBehaviour packs = main.ThePacksBehaviour;
		packs.SpriteStars = Enumerable.Range(1, 3).Select(i => Scenes.Add<tk2dSprite>(packs.transform, "SpriteStar" + i)).ToArray();
		// Packs and pictures (issue 7):

		// Options, goals, credits, help, share (issue 8):

		// Shop, feed, rate prompt, ads (issue 9):

		OptionsBehaviour options = main.TheOptionsBehaviour;
		options.ListBackgroundItems = new List<BackgroundItem>();
		for (int i = 1; i <= 3; i++)
		{
			BackgroundItem item = Scenes.Add<BackgroundItem>(options.transform, "BackgroundItem" + i);
			item.Background = "ScBackground-0" + i;
			item.IsPremium = i == 3;
			options.ListBackgroundItems.Add(item);
		}
	}
}
