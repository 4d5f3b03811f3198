/*
 * Runs the main menu bar. Its buttons open the goals, options and packs panels and highlight the
 * button for the panel just opened. CheckActiveButton tracks LastActiveButton: it resets the
 * previous highlight to white, turns the new one red only if its panel is showing, and stops
 * tracking it if the panel is hiding. Puzzles and Shop share the packs panel, so switching between
 * them first clears the panel's group, item and scroll position. The exit button appears only on
 * Mac App Store and PC platforms, where it quits the application.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameMenuBehaviour : NorvitiaPanel
{
	public GameObject GoButtonExit;
	public static Color COLOR_ACTIVE = new Color(186.0f/255.0f, 28.0f/255.0f, 42.0f/255.0f, 255.0f/255.0f);
	public static Color COLOR_NOTACTIVE = new Color(255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f);
	public tk2dBaseSprite SpriteButtonOptions;
	public tk2dBaseSprite SpriteButtonGoals;
	public tk2dBaseSprite SpriteButtonPuzzles;
	public tk2dBaseSprite SpriteButtonShop;
	public tk2dBaseSprite LastActiveButton;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelBarGameMenu;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.BAR;
	}

    private void Start() {

    }

	public override void OnHideFinished()
	{
		base.OnHideFinished();
	}

	public override void OnShow()
	{
        GoButtonExit.SetActive(NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC);
	}

	public override void OnHide()
	{
		this.DeactivateActiveButton();
	}

	public void DeactivateActiveButton()
	{
		this.CheckActiveButton(null, null);
	}

	/// <summary>
	/// Called with two nulls from DeactivateActiveButton when the bar hides; this only removes the
	/// current highlight.
	/// </summary>
	public void CheckActiveButton(tk2dBaseSprite spriteButton, NorvitiaPanel thePanel)
	{
		if (this.LastActiveButton != null)
		{
			this.LastActiveButton.color = GameMenuBehaviour.COLOR_NOTACTIVE;
		}
		this.LastActiveButton = null;
		if (spriteButton != null && thePanel != null)
		{
			// Called after the panel's Activate, so the color follows the state Activate left the
			// panel in.
			spriteButton.color = ((thePanel.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING) ? GameMenuBehaviour.COLOR_NOTACTIVE : GameMenuBehaviour.COLOR_ACTIVE);
			this.LastActiveButton = spriteButton;
		}
		if (thePanel != null && thePanel.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
		{
			this.LastActiveButton = null;
		}
	}

	public void ButtonGoals()
	{
		SceneMain.Instance.TheGoalList.Activate();
		this.CheckActiveButton(this.SpriteButtonGoals, SceneMain.Instance.TheGoalList);
	}

	public void ButtonOptions()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate();
		this.CheckActiveButton(this.SpriteButtonOptions, SceneMain.Instance.TheOptionsBehaviour);
	}

	public void ButtonClose()
	{
		SceneMain.Instance.TheGameMenuBehaviour.Activate();
		// Records Options as the last button without recoloring it.
		this.LastActiveButton = this.SpriteButtonOptions;
	}

	public void ButtonPuzzles()
	{
		// Coming from the shop, the packs panel is reset to no group, no item and the top of the
		// list before it is shown as the puzzle list.
		if (this.LastActiveButton == this.SpriteButtonShop)
		{
			SceneMain.Instance.ThePacksBehaviour.Activate();
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
			SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
		}
		// The shop group is never kept when the puzzles button is pressed.
		if (SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup == SceneMain.Instance.ThePacksBehaviour.ShopPackDataGroup)
		{
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
		}
		// Saves when Activate below will open the packs panel, so its in-progress list holds this game.
		if (SceneMain.Instance.ThePacksBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
		{
			Globals.TheSavegame.Save(false);
		}
		SceneMain.Instance.ThePacksBehaviour.Activate();
		this.CheckActiveButton(this.SpriteButtonPuzzles, SceneMain.Instance.ThePacksBehaviour);
	}

	public void ButtonShop()
	{
		if (this.LastActiveButton == this.SpriteButtonPuzzles)
		{
			SceneMain.Instance.ThePacksBehaviour.Activate();
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
			SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
		}
		SceneMain.Instance.ThePacksBehaviour.Activate();
		// The shop list is filled only if the packs panel ended up active after Activate.
		if (SceneMain.Instance.ThePacksBehaviour.IsActive)
		{
			SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.ShopPackDataGroup);
		}
		this.CheckActiveButton(this.SpriteButtonShop, SceneMain.Instance.ThePacksBehaviour);
	}

	public void ButtonExit()
	{
		Application.Quit();
	}
}
