/*
 * Builds the scrolling goal list once, then refreshes it each time the panel is shown. Setup
 * spawns one GoalItem per goal from the shared pool and stacks the rows downward by ITEM_HEIGHT.
 * It links each goal to its row through goal.GoalItem and sizes the scroll area. OnShow calls
 * Setup first because its refresh only touches goals whose GoalItem link is set. It then updates
 * the star count, the obtained markers, the descriptions, the progress text and the leaderboard
 * button.
 */
using UnityEngine;

using P31RestKit;

public class GoalList : NorvitiaPanel
{
	public const float LIST_OFFSET = 6f;
	public const float ITEM_HEIGHT = 120f;
	
	public tk2dUIScrollbar Scrollbar;
	public Transform PrefabGoalItem;
	public Transform TransformListParent;
	public tk2dUIScrollableArea ScrollableArea;
	public BoxCollider ColliderScrollableArea;
	
	/// <summary>
	/// Guards Setup so rows are spawned only once, whether Start or OnShow runs first.
	/// </summary>
	public bool hasSetup = false;
	
	public tk2dTextMesh LabelButtonLeaderboards;
	public GameObject GoButtonLeaderBoards;
	
	public ScrollHelperBehavior ScrollHelper;
	
	public tk2dTextMesh LabelStars;
	
	public override Transform GetPanelTransform(){ return SceneMain.Instance.TransformPanelMainGoals; }
	public override NorvitiaPanel.PANEL_TYPE GetPanelType(){ return NorvitiaPanel.PANEL_TYPE.MAIN; }
	
	void Start(){
		Setup();
	}
	
	void Setup(){
		if(hasSetup){ return; }
		
		PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
		
		float y = 0;
		for(int i=0; i<Globals.TheGoalManager.ListGoals.Count; i++){
			Goal goal = Globals.TheGoalManager.ListGoals[i];
			
			Transform itemtrans = pool.Spawn(PrefabGoalItem);
			itemtrans.parent = TransformListParent;
			// Names are zero-padded, e.g. i=7 gives Item-007.
			itemtrans.name = "Item-"+i.ToString().PadLeft(3,'0');
			itemtrans.localPosition = new Vector3(0,y,0);
		
			GoalItem item = itemtrans.GetComponent<GoalItem>();
			
			// This back-link is how OnShow finds the row to refresh for each goal.
			goal.GoalItem = item;
			
			item.LabelGoalDescription.text = goal.Description;
			// maxChars is set to the exact text length so the mesh has room for the whole string
			// before Commit rebuilds it.
			item.LabelGoalDescription.maxChars = item.LabelGoalDescription.text.Length;
			item.LabelGoalDescription.Commit();
			item.LabelGoalReward.text = Globals.TextManager.GetText("reward"," ")+goal.StarReward.ToString();
			item.LabelGoalReward.maxChars = item.LabelGoalReward.text.Length;
			item.LabelGoalReward.Commit();
			
			y -= ITEM_HEIGHT;
		}
		
		// Content spans one extra row plus 47 units beyond the goal rows; e.g. 10 goals give
		// 120*11+47 = 1367.
		ScrollableArea.ContentLength = (ITEM_HEIGHT*(Globals.TheGoalManager.ListGoals.Count+1)) + 47f;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		// The wheel step is 35 units as a fraction of the content, e.g. 35/1367 ≈ 0.026 for 10
		// goals.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f/ScrollableArea.ContentLength;
		
		hasSetup = true;
	}
	
	public override void OnShow(){
		tk2dUIScrollableArea.ActiveSwipeList = null;
		Setup();
		
		LabelStars.text = Globals.TheOptions.StarsCount.ToString();
		LabelStars.Commit();
		
		for(int i=0; i<Globals.TheGoalManager.ListGoals.Count; i++){
			Goal goal = Globals.TheGoalManager.ListGoals[i];
			if(goal.GoalItem!=null){
				goal.GoalItem.SpriteObtained.gameObject.SetActive(goal.Obtained);
				goal.GoalItem.LabelGoalDescription.text = goal.GetDescription();
				goal.GoalItem.LabelGoalDescription.maxChars = goal.GoalItem.LabelGoalDescription.text.Length;
				goal.GoalItem.LabelGoalDescription.Commit();
				
				// Goals without progress get an empty label, so the maxChars below becomes 0.
				if(goal.ShowProgress==false){
					goal.GoalItem.LabelGoalProgress.text = string.Empty;
				}else{
					goal.GoalItem.LabelGoalProgress.text = Globals.TextManager.GetText("progress"," ") + goal.GetGoalProgress()+" / "+goal.GoalValue.ToString();
				}
				goal.GoalItem.LabelGoalProgress.maxChars = goal.GoalItem.LabelGoalProgress.text.Length;
				goal.GoalItem.LabelGoalProgress.Commit();
			}
		}
		
		// The button stays visible only when Game Center is available; otherwise it is hidden.
		bool hasLeaderboards = false;
		if(KxGameSocial.Instance.HasGameCenter()){
			GoButtonLeaderBoards.SetActive(true);
			LabelButtonLeaderboards.text = "GameCenter";
			LabelButtonLeaderboards.Commit();
			hasLeaderboards = true;
		}
		
		if(hasLeaderboards==false){
			GoButtonLeaderBoards.SetActive(false);
		}
		
		ScrollHelper.FadeInScrollbar(1.5f);
	}
	
	/// <summary>
	/// Uses the same scrollbar fade that OnShow uses.
	/// </summary>
	void OnScroll(){
		ScrollHelper.FadeInScrollbar(1.5f);
	}
	
	
	
	public void ButtonLeaderboards(){
	}
	
}
