/*
 * Draws a campaign screen where each faction that can specialise sees its specialisations as boxes
 * laid against a vertical timeline of years, and buys them with its specialisation points. Start
 * gathers those factions, builds the year labels and time scale, then calls SelectFaction, which
 * creates one box per available specialisation type, links boxes to their prerequisites, and
 * sorts, positions and compacts them horizontally. Layout works in two steps: a box's requestedX
 * is tested against the placed boxes and their link segments, and MoveBox then commits it to x.
 * OnGUI redraws everything each pass while visible, tracks the hovered and selected box, and lets
 * the selected box be bought, after which every box status is recomputed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialisationPanel:MonoBehaviour
{
	/// <summary>
	/// Texture coordinates of the four arrow images inside the atlas texture, given as pixel
	/// offsets divided by a 1024-pixel atlas size.
	/// </summary>
	Rect arrowRight= new Rect(200/1024f,348/1024f,12/1024f,12/1024f);
	Rect arrowLeft= new Rect(220/1024f,348/1024f,12/1024f,12/1024f);
	Rect arrowUp= new Rect(240/1024f,348/1024f,12/1024f,12/1024f);
	Rect arrowDown= new Rect(260/1024f,348/1024f,12/1024f,12/1024f);
	/// <summary>
	/// Gates Update and OnGUI; Show and Hide set it together with the GameObject's active state.
	/// </summary>
	public bool visible;
	public Texture2D background;
	public Texture2D faction_tab_first;
	public Texture2D faction_tab_selected;
	public Texture2D faction_tab_unselected;
	public Texture2D lines;
	public Texture2D linesDark;
	public Texture2D time_marker;
	public Texture2D atlas;
	public Texture2D shade;
	public GUIStyle specTitle;
	public GUIStyle specAcquiredTitle;
	public GUIStyle textStyle;
	public GUIStyle tooltipBG;
	public GUIStyle tooltipBoldStyle;
	public GUIStyle tooltipStyle;
	/// <summary>
	/// Factions from every core whose canSpecialise is set, in core order; each gets one tab and
	/// one point counter.
	/// </summary>
	List<Faction> factions = new List<Faction>();
	int posX;
	int posY;
	/// <summary>
	/// Box size and spacing in pixels; one column step used by the layout is BOX_WIDTH +
	/// BOX_PADDING_X = 226.
	/// </summary>
	public const int BOX_WIDTH = 206;
	public const int BOX_PADDING_X = 20;
	public const int BOX_HEIGHT = 48;
	public const int BOX_PADDING_Y = 20;
	/// <summary>
	/// Pixels per scroll-bar unit; scrollX is multiplied by it to shift boxes and links.
	/// </summary>
	private const float SCROLL_SPEED = 40;
	Color brown = new Color(62 / 255f, 55 / 255f, 44 / 255f);
	
	/// <summary>
	/// Mouse position in box-area coordinates, recomputed each OnGUI pass before the boxes are
	/// drawn.
	/// </summary>
	int mouseX;
	int mouseY;
	
	public Date startDate;
	int level;
	Faction selectedFaction;
	List<SpecialisationPanelBox> specBoxes = new List<SpecialisationPanelBox>();
	/// <summary>
	/// Maps each specialisation type shown for the selected faction to its box, so prerequisites
	/// can be resolved into box references.
	/// </summary>
	Dictionary<SpecialisationType, SpecialisationPanelBox> spec2box = new Dictionary<SpecialisationType, SpecialisationPanelBox>();
	/// <summary>
	/// selectedSpecBox persists until another box is clicked or SelectFaction runs; hoveredSpecBox
	/// is set while drawing and cleared once the tooltip is drawn.
	/// </summary>
	SpecialisationPanelBox selectedSpecBox,hoveredSpecBox;
	string[] years;
	/// <summary>
	/// Months from January of the first year label to January of the last, the divisor in
	/// GetDateHeight.
	/// </summary>
	int monthsOnTimeLine;
	/// <summary>
	/// Top of the timeline inside the panel and its height in pixels.
	/// </summary>
	const int BASE_Y=132;
	const int TIME_LINE_HEIGHT=565;

	float yearSpacing;
	/// <summary>
	/// Pixel offset of the campaign's current date down the timeline; everything below it is
	/// shaded.
	/// </summary>
	int currentTimeHeight;
	/// <summary>
	/// Right edge of the widest box; the scroll bar appears only when this exceeds the 885-pixel
	/// box area.
	/// </summary>
	int totalWidth;	
	GUIContent currentTimeMarker;
	GUIContent tooltipCurrentSP;
	string costText;
	string effectsText;
	string categoriesText;

	/// <summary>
	/// Scroll position in SCROLL_SPEED units.
	/// </summary>
	float scrollX;

	const int TOOLTIP_WIDTH = 600;
	const int TOOLTIP_HEIGHT = 150;
	const int TOOLTIP_PADDING = 7;

	/// <summary>
	/// Rank of each of the three category flags, used by SortBoxes to order boxes without links;
	/// index 1 ranks highest.
	/// </summary>
	int[] categoryOrder = { 1, 3, 2 };
	
	void Start ()
	{
		// Centres the 1012 by 799 panel; vertically the campaign UI height is allowed for only if
		// the screen is tall enough for both.
		posX=(Screen.width-background.width)/2;
		if (Screen.height >= 799 + GeneralUI.campaignUI.mainHeight)
        {
			posY = (Screen.height - 799 - GeneralUI.campaignUI.mainHeight) / 2;
		}
		else
        {
			posY = (Screen.height - 799) / 2;
		}
		// A campaign-specific spec start date takes precedence over the campaign start date.
		if (App.game.campaign.definition.specStartDate != null)
        {
			startDate = App.game.campaign.definition.specStartDate;
        }
        else
        {
			startDate = App.game.campaign.startDate;
        }
		foreach (Core core in App.game.campaign.cores)
		{
			foreach (Faction faction in core.factions)
			{
				if (faction.canSpecialise)
                {
					factions.Add(faction);
                }
			}
		}
		// One label per calendar year from start to end year inclusive, e.g. start 1940 and end
		// 1945 give six labels and 60 timeline months.
		years= new string[1+App.game.campaign.endDate.year-startDate.year];
		for (int i=0; i<years.Length; i++)
		{
			years[i]=(startDate.year+i).ToString();
		}
		monthsOnTimeLine=(years.Length-1)*12;
		lines= LoadAsset.LoadContentTexture("Graphics/UI/spec_lines.png", false, false);
		lines.wrapMode=TextureWrapMode.Repeat;
		linesDark= LoadAsset.LoadContentTexture("Graphics/UI/spec_lines_dark.png", false, false);
		linesDark.wrapMode=TextureWrapMode.Repeat;
		time_marker= LoadAsset.LoadContentTexture("Graphics/UI/spec_time_marker.png", false, false);
		time_marker.wrapMode=TextureWrapMode.Repeat;
		shade=LoadAsset.LoadContentTexture("Graphics/UI/shade.png",false,true);
		tooltipBG.normal.background = Memory.LoadUITexture("Graphics/UI/tooltip.png");
		// Spreads the year ticks over 563 pixels, so the last tick falls just inside the 565-pixel
		// line.
		yearSpacing=563f/(years.Length-1);
		currentTimeHeight=GetDateHeight(App.game.campaign.currentDate);
		currentTimeMarker=new GUIContent(time_marker,Localisation.GetLocalText("current_date")+": "+App.game.campaign.currentDate);
		// Needs at least one faction able to specialise; the first in core order is shown first.
		SelectFaction(factions[0]);
		// Content carrying only a tooltip key, used by the invisible buttons laid over the point
		// counters.
		tooltipCurrentSP = new GUIContent(GeneralUI.emptyString, "tooltip_current_spec_points");
		costText = Localisation.GetLocalText("cost") + ":";
		effectsText = Localisation.GetLocalText("effect") + ":";
		categoriesText = Localisation.GetLocalText("categories") + ":";
	}

	/// <summary>
	/// Rebuilds the whole layout for one faction: a box for each type meant for its faction type,
	/// dated before the campaign end and available in this campaign, with acquired flag or status
	/// set, prerequisite links wired both ways, then sorted, placed and compacted, and totalWidth
	/// raised to the rightmost box edge if larger.
	/// </summary>
	public void SelectFaction(Faction faction)
	{
		selectedFaction = faction;
		selectedSpecBox = null;
		specBoxes.Clear();
		spec2box.Clear();
		List<SpecialisationPanelBox> newBoxes = new List<SpecialisationPanelBox>();

		foreach (SpecialisationType specType in App.specialisationTypes)
		{
			if (specType.factionTypes.Contains(selectedFaction.factionType) && specType.date < App.game.campaign.endDate)
			{
				if (!App.game.campaign.definition.IsSpecialisationTypeAvailable(specType, faction))
				{
					continue;
				}
				SpecialisationPanelBox new_spec = new SpecialisationPanelBox();
				new_spec.name = Localisation.GetLocalText("spec_" + specType.name + "_title");
				new_spec.description = Localisation.GetLocalText("spec_" + specType.name + "_descr");
				new_spec.effects = Localisation.GetLocalText("spec_" + specType.name + "_effect");
				new_spec.specType = specType;
				new_spec.icon = Memory.LoadUITexture("Graphics/UI/Specialisations/" + specType.name + ".png");
				new_spec.cost = specType.cost.ToString();
				// Box y is its date height; dates before startDate give a negative height, so it
				// is clamped to the top.
				new_spec.y = Mathf.Max(0, GetDateHeight(new_spec.specType.date));

				// Acquired boxes skip the status check; status only drives drawing and the buy
				// button for boxes not yet bought.
				if (GameSpecialisations.HasFactionSpecialisationType(faction, specType))
				{
					new_spec.acquired = true;
				}
				else
				{
					CheckSpecBoxStatus(new_spec);
				}
				spec2box.Add(specType, new_spec);
				newBoxes.Add(new_spec);
				specBoxes.Add(new_spec);
			}
		}

		// Second pass once every box exists: each prerequisite active for the faction and having a
		// box becomes a requires entry, and that prerequisite gets the reverse requiredFor entry.
		// Hidden prerequisites or ones without a box are ignored, so such a box may have no
		// requires and is laid out as a root.
		for (int i = 0; i < specBoxes.Count; i++)
		{
			SpecialisationPanelBox box = specBoxes[i];
			if (box.specType.requires != null)
			{
				foreach (SpecialisationType spec in box.specType.requires)
				{
					if (IsSpecialisationTypeActive(spec, faction) && spec2box.ContainsKey(spec))
					{
						if (box.requires == null)
						{
							box.requires = new List<SpecialisationPanelBox>();
						}
						box.requires.Add(spec2box[spec]);

						if (spec2box[spec].requiredFor == null)
						{
							spec2box[spec].requiredFor = new List<SpecialisationPanelBox>();
						}
						spec2box[spec].requiredFor.Add(box);
					}
				}
			}
		}

		// Order matters: PositionBoxes needs requires and requiredFor filled, and Optimise works
		// on boxes already placed.
		PositionBoxes();
		Optimise();

		foreach (SpecialisationPanelBox box in specBoxes)
		{
			if (box.x + BOX_WIDTH > totalWidth)
			{
				totalWidth = box.x + BOX_WIDTH;
			}
		}
	}

	/// <summary>
	/// Sets status: 0 buyable, 1 dated after the current date, 2 an active prerequisite not yet
	/// owned, 3 blocked only by cost. The date test wins over prerequisites, and cost is checked
	/// only when neither applies, e.g. a past-dated type with owned prerequisites costing 5 with 3
	/// points gives 3.
	/// </summary>
	void CheckSpecBoxStatus(SpecialisationPanelBox box)
    {
		box.status = 0;
		if (box.specType.date > App.game.campaign.currentDate)
		{
			box.status = 1;
		}
		else if (box.specType.requires != null)
		{
			foreach (SpecialisationType spec in box.specType.requires)
			{
				if (IsSpecialisationTypeActive(spec, selectedFaction) && !GameSpecialisations.HasFactionSpecialisationType(selectedFaction, spec))
				{
					box.status = 2;
					break;
				}
			}
		}

		if (box.status == 0 && box.specType.cost > selectedFaction.specialisationPoints)
		{
			box.status = 3;
		}
	}
	
	/// <summary>
	/// Places boxes in SortBoxes order from left to right. x is the next free column after the
	/// rightmost frontier box so far; roots go there, while a box with prerequisites starts at the
	/// average x of its prerequisites and is pushed right past each blocking box until it fits.
	/// </summary>
	void PositionBoxes ()
	{
		SortBoxes ();
		int x = 0;
		foreach (SpecialisationPanelBox box in specBoxes)
		{
			if (box.tree == null)
			{
				box.tree = new SpecialisationPanelBoxTree(box);
			}
			if (box.requires == null)
			{
				MoveBox (box, x);
				box.placed=true;
			}
			else
			{
				// Integer average of the prerequisites' x taken relative to the smallest, e.g.
				// prerequisites at 0 and 226 give 0 + 226 / 2 = 113.
				int minX = -1;
				int sumX = 0;
				for (int i=0; i<box.requires.Count; i++)
				{
					sumX += box.requires[i].x;
					if (minX == -1 || minX > box.requires[i].x)
					{
						minX = box.requires[i].x;
					}
				}
				sumX = minX + (sumX - minX*box.requires.Count) / box.requires.Count;
				box.requestedX = sumX;
				// Links must exist before the blocking test, since IsBoxBlockedByBox checks the
				// box's link rectangles as well as its own rectangle.
				CreateLinks (box);
				SpecialisationPanelBox blockingBox = IsBoxBlocked (box, false);
				while (blockingBox != null)
				{
					// Retries one padding to the right of the box that blocked it, with links
					// rebuilt before each test.
					box.requestedX = blockingBox.x + BOX_WIDTH + BOX_PADDING_X;
					CreateLinks (box);
					blockingBox = IsBoxBlocked (box, false);
				}
				MoveBox (box);
				box.placed=true;
				// Rebuilt after MoveBox because the segment offsets are computed from box.x, which
				// has only now changed.
				CreateLinks(box);
			}
			box.requestedX = box.x;
			// Only a box at or beyond the frontier advances it, so a dependent centred under
			// earlier columns does not push later roots right.
			if (box.x >= x)
				x = box.x + BOX_WIDTH + BOX_PADDING_X;
		}
	}




	/// <summary>
	/// Rebuilds the box's connector segments as rectangles relative to its top-left corner, one set
	/// per prerequisite lying higher on the timeline; prerequisites at the same or a lower y get
	/// none. Offsets come from b.x and box.x, so links must be rebuilt after either changes.
	/// </summary>
	void CreateLinks(SpecialisationPanelBox box)
	{
		if (box.requires != null)
		{
			box.links = new List<Rect>();

			foreach (SpecialisationPanelBox b in box.requires)
			{
				if (b.y < box.y)
				{
					// A prerequisite more than 88 pixels higher (BOX_HEIGHT + BOX_PADDING_Y + 20)
					// gets an elbow: a vertical from the box's top centre up to the padding row
					// under the prerequisite, a horizontal across to the prerequisite's centre,
					// and a 25-pixel drop from the prerequisite's bottom.
					if (b.y < box.y - BOX_HEIGHT - BOX_PADDING_Y - 20)
					{
						int dX = box.y - b.y - BOX_HEIGHT - BOX_PADDING_Y;
						if (dX > 0)
						{
							float f = BOX_WIDTH / 2 - 1;
							box.links.Add(new Rect(f, -dX, 2, dX));
						}
						float x = Mathf.Min(box.x, b.x) - box.x + BOX_WIDTH/2-1;
						box.links.Add(new Rect(x, b.y - box.y + BOX_HEIGHT + BOX_PADDING_Y, Mathf.Abs(b.x - box.x), 2));
						box.links.Add(new Rect(b.x - box.x + BOX_WIDTH/2-1, b.y - box.y + BOX_HEIGHT - 3, 2, 25));
					}
					else if (b.x > box.x)
					{
						float x = BOX_WIDTH;
						float y = BOX_HEIGHT / 2;
						int dX = Mathf.Abs(b.x - box.x) - BOX_WIDTH / 2;
						box.links.Add(new Rect(x, y - 1, dX + 2, 2));
						int dY = Mathf.Abs(b.y - box.y) - BOX_HEIGHT / 2 + 3;
						box.links.Add(new Rect(x + dX, y - dY, 2, dY));
					}
					else
					{
						// A nearer prerequisite to the left or directly above is joined the same
						// way from a point dX left of the box.
						int dX = Mathf.Abs(b.x - box.x) - BOX_WIDTH / 2;
						float x = -dX;
						float y = BOX_HEIGHT / 2;
						box.links.Add(new Rect(x, y - 1, dX + 2, 2));
						int dY = Mathf.Abs(b.y - box.y) - BOX_HEIGHT / 2 + 3;
						box.links.Add(new Rect(x, y - dY, 2, dY));
					}
				}
			}
		}
	}

	/// <summary>
	/// Compacts the layout leftward in steps of one 226-pixel column. Boxes with no links step left
	/// alone, committing each free step while x is positive; roots with dependents step together
	/// with their whole dependent tree through something and MoveTree. After any move the scan
	/// restarts from the first box, until a full pass moves nothing.
	/// </summary>
	void Optimise()
	{
		bool moved = false;
		do
		{
			moved = false;
			for (int i = 0; i < specBoxes.Count; i++)
			{
				SpecialisationPanelBox box = specBoxes[i];
				if (box.requires == null && box.requiredFor == null)
				{
					box.requestedX = box.x;
					while (box.requestedX > 0)
					{
						box.requestedX = box.requestedX - BOX_WIDTH - BOX_PADDING_X;
						if (IsBoxBlocked(box, false) == null)
						{
							MoveBox(box);
							moved = true;
						}
					}
					// Resets the request so a failed last probe leaves no stale requestedX for
					// later blocking tests.
					box.requestedX = box.x;
				}
				else if (box.requires == null)
				{
					box.requestedX = box.x;
					while (box.requestedX > 0)
					{
						box.requestedX = box.requestedX - BOX_WIDTH - BOX_PADDING_X;
						// something requests the whole subtree shifted by the same offset and
						// reports whether any part is blocked or would go negative.
						if (!something(box, box.x - box.requestedX))
						{
							MoveTree(box);
							moved = true;
						}
					}
					// Clears requests left by the last failed probe across the whole subtree.
					CancelRequestTreeMove(box);
				}
				if (moved)
				{
					break;
				}
			}
		} while (moved);
	}

	/// <summary>
	/// Reorders specBoxes for placement by insertion into a new list. A box with prerequisites goes
	/// right after the last listed box naming it in requiredFor; a root with dependents goes before
	/// the first listed box requiring it; a box with no links goes before the first listed box of
	/// higher category level. A box matching no rule is appended.
	/// </summary>
	void SortBoxes()
	{
		List<SpecialisationPanelBox> newSpecBoxes = new List<SpecialisationPanelBox>();
		int currentCategoryLevel = 0;
		for (int i = 0; i < specBoxes.Count; i++)
		{
			SpecialisationPanelBox spec = specBoxes[i];
			bool flag = false;
			if (spec.requires != null)
			{
				int latestInSubtree = -1;
				for (int j = 0; j < newSpecBoxes.Count; j++)
				{
					if (newSpecBoxes[j].requiredFor != null && newSpecBoxes[j].requiredFor.Contains(spec))
					{
						latestInSubtree = j;
					}
				}
				newSpecBoxes.Add(null);
				// Shifts entries after the insertion point one slot right; with latestInSubtree -1
				// the box goes to the front.
				for (int k = newSpecBoxes.Count - 1; k > latestInSubtree + 1; k--)
				{
					newSpecBoxes[k] = newSpecBoxes[k - 1];
				}
				newSpecBoxes[latestInSubtree + 1] = spec;
				flag = true;
			}
			else if (spec.requiredFor != null)
			{
				for (int j = 0; j < newSpecBoxes.Count; j++)
				{
					if (newSpecBoxes[j].requires != null && newSpecBoxes[j].requires.Contains(spec))
					{
						newSpecBoxes.Add(null);
						for (int k = newSpecBoxes.Count - 1; k > j; k--)
						{
							newSpecBoxes[k] = newSpecBoxes[k - 1];
						}
						newSpecBoxes[j] = spec;
						flag = true;
						break;
					}
				}
			}
			else
			{
				// Category level is the highest categoryOrder rank among the box's flags, e.g.
				// flags at indices 0 and 2 give max(1, 2) = 2; no flags gives 0.
				int specCategoryLevel = 0;
				for (int j = 0; j < 3; j++)
				{
					if (spec.specType.categories[j] && categoryOrder[j] > specCategoryLevel)
					{
						specCategoryLevel = categoryOrder[j];
					}
				}
				for (int j = 0; j < newSpecBoxes.Count; j++)
				{
					int boxCategoryLevel = 0;
					for (int k = 0; k < 3; k++)
					{
						if (newSpecBoxes[j].specType.categories[k] && categoryOrder[k] > boxCategoryLevel)
						{
							boxCategoryLevel = categoryOrder[k];
						}
					}
					if (specCategoryLevel < boxCategoryLevel)
					{
						newSpecBoxes.Add(null);
						for (int k = newSpecBoxes.Count - 1; k > j; k--)
						{
							newSpecBoxes[k] = newSpecBoxes[k - 1];
						}
						newSpecBoxes[j] = spec;
						flag = true;
						break;
					}
				}
			}
			
			if (!flag)
			{
				newSpecBoxes.Add(spec);
			}
		}
		specBoxes = newSpecBoxes;
	}
	
	/// <summary>
	/// Converts a date to a pixel offset down the timeline from January of startDate's year.
	/// Multiplication and division are integer, e.g. with 60 timeline months, July two years in
	/// gives 30 * 565 / 60 = 282. Earlier dates give negative values.
	/// </summary>
	int GetDateHeight(Date date)
	{
		int monthsFromStart=(date.year-startDate.year)*12+(date.month-1);
		int height=Mathf.CeilToInt(monthsFromStart*TIME_LINE_HEIGHT/monthsOnTimeLine);
		return height;
	}
	
	/// <summary>
	/// Reopens on the current faction and passes both specialisation tutorial pages to the tutorial
	/// popup.
	/// </summary>
	public void Show ()
	{
		Show (selectedFaction);
		GeneralUI.instance.tutorialPopup.Show ("specialisations", 0);
		GeneralUI.instance.tutorialPopup.Show ("specialisations_2", 0);
	}

	public void Show(Faction faction)
    {
		visible = true;
		this.selectedFaction = faction;
		gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Returns to the campaign map unless the campaign UI's play flag is set.
	/// </summary>
	public void Hide ()
	{
		visible = false;
		gameObject.SetActive (false);
		if (!GeneralUI.campaignUI.play)
			GeneralUI.campaignUI.ActivateCampaignMap ();
	}

	public void Toggle ()
	{
		if (visible) {
			Hide ();
		} else {
			Show ();
		}
	}
	
	/// <summary>
	/// Disables map cursor and camera controls each frame while the panel is open in scenario mode.
	/// </summary>
	void Update ()
	{
		if (visible)
		{
			if (App.mode == App.modes.scenario)
			{
				CursorActions.controlsActive=false;
				App.map.cameraControl.controlsActive=false;
			}
		}
	}

	/// <summary>
	/// Redraws the panel while visible, in order: background, faction tabs with point counters,
	/// timeline, current-date marker and shading, the scrollable box area, the buy and close
	/// buttons, then the tooltip. GUI.depth 1 sets this script's layer among OnGUI scripts.
	/// </summary>
	void OnGUI ()
	{
		if (visible)
		{
			GUI.depth = 1;

			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 1012, 799), background, new Rect(0, 0, 0.98828125f, 0.78027344f));
			int i=0;
			// Tabs are clickable only with several factions; an unselected first tab uses its own
			// art, and a selected first tab draws no overlay.
			if (factions.Count > 1)
			{
				foreach (Faction f in factions)
				{
					if (selectedFaction.id == f.id)
					{
						if (i != 0)
						{
							GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89, 89), faction_tab_selected, ScaleMode.ScaleToFit, false, 0);
						}
					}
					else if (i == 0)
					{
						GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89, 89), faction_tab_first, ScaleMode.ScaleToFit, false, 0);
					}
					else
					{
						GUI.DrawTexture(new Rect(posX + 17 + i * 95, posY + 21, 89, 89), faction_tab_unselected, ScaleMode.ScaleToFit, false, 0);
					}
					if (GUI.Button(new Rect(posX + 29 + i * 95, posY + 31, 64, 46), new GUIContent(f.factionType.flag64, "faction_" + f.factionType.name), GeneralUI.instance.emptyStyle))
					{
						SelectFaction(f);
						SoundPlayer.Play(SoundPlayer.enums.uiSelect);
					}
					i++;
				}
			}
			else {
				GUI.Button (new Rect (posX + 29, posY + 31, 64, 46), new GUIContent (selectedFaction.factionType.flag64, "faction_" + selectedFaction.factionType.name), GeneralUI.instance.emptyStyle);
			}
			for (int k = 0; k < factions.Count; k++)
			{
				GUI.DrawTexture(new Rect(posX + 40 + k * 95, posY + 90, 16, 16), GeneralUI.specsIcon);
				GUI.Label(new Rect(posX + 62 + k * 95, posY + 89, 89, 30), factions[k].specialisationPoints.ToString(), textStyle);
				GUI.Button(new Rect(posX + 40 + k * 95, posY + 88, 50, 20), tooltipCurrentSP, GeneralUI.instance.emptyStyle);
			}
			
			GUI.DrawTexture(new Rect(posX + 93, posY + BASE_Y, 2, 565), linesDark,ScaleMode.StretchToFill,false);
			for (int t = 0; t < years.Length; t++)
			{
				// Year labels sit 10 pixels above their tick, which is drawn at BASE_Y plus t
				// times yearSpacing.
				GUI.Label(new Rect(posX + 33, posY + 122 + Mathf.CeilToInt(t * yearSpacing), 64, 30), years[t], textStyle);
				GUI.DrawTexture(new Rect(posX + 73, posY + BASE_Y + Mathf.CeilToInt(t * yearSpacing), 20, 2), linesDark,ScaleMode.StretchToFill,false);
			}
			
			GUI.Button(new Rect(posX + 93 - 7, posY + BASE_Y + currentTimeHeight - 7, 16, 16),currentTimeMarker,GeneralUI.instance.emptyStyle);
			
			GUI.DrawTextureWithTexCoords(new Rect(posX + 93 + 8, posY + BASE_Y + currentTimeHeight, 880, 2), time_marker, new Rect(0.8125f, 0.4375f, 0.125f, 0.125f));
			// Shades the timeline from the current date down to its end.
			GUI.DrawTexture(new Rect(posX + 87 + 8, posY + BASE_Y + currentTimeHeight, 890, TIME_LINE_HEIGHT - currentTimeHeight), shade);
			
			// DrawSpecialisationBox compares these against scrolled box rectangles to find the
			// hovered box.
			mouseX=(int)GeneralUI.mouseX-(posX+107);
			mouseY=(int)GeneralUI.mouseY-(posY+BASE_Y-3);
			
			// Scroll range runs in SCROLL_SPEED units up to totalWidth / 40, with a visible span
			// of at most 885 pixels.
			if (totalWidth > 885)
			{
				scrollX = GeneralUI.scrollBarDefault.Horizontal(posX + 105, posY + 695, 885, TIME_LINE_HEIGHT, 0, totalWidth / SCROLL_SPEED, scrollX, Mathf.Min(totalWidth, 885) / SCROLL_SPEED);
			}
			GUILayout.BeginArea(new Rect(posX + 102, posY + BASE_Y - 3, 885, TIME_LINE_HEIGHT));
			for (int k = 0; k < specBoxes.Count; k++)
			{
				// Only boxes PositionBoxes has placed are drawn.
				if (specBoxes[k].placed)
				{
					DrawSpecialisationBox(specBoxes[k]);
				}
			}
			// The selected box's links are drawn last, on top, and in white rather than brown.
			if (selectedSpecBox != null)
			{
				DrawLink(selectedSpecBox);
			}
			GUILayout.EndArea();

			// Status picks the button: 1 and 2 in red, 3 in orange, each showing only a tooltip;
			// only status 0 buys.
			if (selectedSpecBox != null && !selectedSpecBox.acquired)
            {
				if (selectedSpecBox.status == 1)
				{
					GUI.contentColor = GeneralUI.red;
					GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("acquire"), "tooltip_specialisation_unavailable"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				}
				else if (selectedSpecBox.status == 2)
				{
					GUI.contentColor = GeneralUI.red;
					GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("acquire"), "tooltip_specialisation_locked"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				}
				else if (selectedSpecBox.status == 3)
				{
					GUI.contentColor = GeneralUI.orange;
					GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("acquire"), "tooltip_specialisation_unafforable"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				}
				else if (GUI.Button(new Rect(posX + 762, posY + 734, 228, 40), new GUIContent(Localisation.GetLocalText("acquire"), "tooltip_specialisation_acquire"), GeneralUI.instance.mainButton))
				{
					GameSpecialisations.Unlock(selectedFaction, selectedSpecBox.specType);
					selectedSpecBox.acquired = true;
					// Buying can change points and prerequisite ownership, so every box is
					// re-evaluated.
					foreach (SpecialisationPanelBox box in specBoxes)
                    {
						CheckSpecBoxStatus(box);
					}
					SoundPlayer.Play(SoundPlayer.enums.purchase);
				}
			}
			
			
			if (GUI.Button(new Rect(posX + 20, posY + 734, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
            {
				GeneralUI.campaignUI.tab = CampaignUI.tabs.cores;
				Hide();
			}
			
			// Invisible button over the whole panel, drawn after the other controls.
			GUI.Button(new Rect(posX, posY, 1012, 799), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);

			// Hover is found during drawing and cleared right after use, so the custom tooltip
			// goes away as soon as a pass finds no hovered box; otherwise the tooltip from
			// GUI.tooltip is passed on.
			if (hoveredSpecBox != null)
            {
				DrawTooltip(hoveredSpecBox);
				hoveredSpecBox = null;
			}
            else
            {
				Tooltip.Set(GUI.tooltip);
			}
		}
	}
	
	/// <summary>
	/// Draws one box at its scrolled x: atlas frame by selected and acquired state, title, cost
	/// coloured by status for unbought boxes, category icons and a half-transparent icon if
	/// unbought. Also records hover and selects the box on click.
	/// </summary>
	void DrawSpecialisationBox (SpecialisationPanelBox box)
	{
		// This local posX hides the field; it is the box's x minus the scroll offset, in area
		// coordinates.
		int posX = box.x - (int)(scrollX * SCROLL_SPEED);
		if (selectedSpecBox != box)
		{
			DrawLink(box);
		}
		if (selectedSpecBox == box)
		{
			if (box.acquired)
			{
				GUI.DrawTextureWithTexCoords(new Rect(posX, box.y, BOX_WIDTH, BOX_HEIGHT), atlas, new Rect(407 / 1024f, 293 / 1024f, 206 / 1024f, 48 / 1024f));
			}
			else
			{
				GUI.DrawTextureWithTexCoords(new Rect(posX, box.y, BOX_WIDTH, BOX_HEIGHT), atlas, new Rect(197 / 1024f, 293 / 1024f, 206 / 1024f, 48 / 1024f));
			}
		}
		else if (box.acquired)
		{
			GUI.DrawTextureWithTexCoords(new Rect(posX, box.y, BOX_WIDTH, BOX_HEIGHT), atlas, new Rect(407 / 1024f, 241 / 1024f, 206 / 1024f, 48 / 1024f));
		}
		else
		{
			GUI.DrawTextureWithTexCoords(new Rect(posX, box.y, BOX_WIDTH, BOX_HEIGHT), atlas, new Rect(197 / 1024f, 241 / 1024f, 206 / 1024f, 48 / 1024f));
		}
		if (box.acquired)
		{
			GUI.Label(new Rect(posX + BOX_PADDING_X + 24, box.y + 4, 158, 20), box.name, specAcquiredTitle);
		}
		else
		{
			GUI.Label(new Rect(posX + BOX_PADDING_X + 24, box.y + 4, 158, 20), box.name, specTitle);
			GUI.DrawTexture(new Rect(posX + BOX_PADDING_X + 25, box.y + 26, 16, 16), GeneralUI.specsIcon);
			if (box.status == 0)
			{
				GUI.Label(new Rect(posX + BOX_PADDING_X + 45, box.y + 24, 25, 20), box.cost);
			}
			else if (box.status == 1 || box.status == 2)
			{
				GUI.contentColor = GeneralUI.red;
				GUI.Label(new Rect(posX + BOX_PADDING_X + 45, box.y + 24, 25, 20), box.cost);
				GUI.contentColor = Color.white;
			}
			else if (box.status == 3)
			{
				GUI.contentColor = GeneralUI.orange;
				GUI.Label(new Rect(posX + BOX_PADDING_X + 45, box.y + 24, 25, 20), box.cost);
				GUI.contentColor = Color.white;
			}
		}
		int offset = 0;
		for (int i = 0; i < 3; i++)
		{
			if (box.specType.categories[i])
			{
				// Icons fill leftward from 24 pixels inside the right edge, 20 pixels apart.
				GUI.DrawTexture(new Rect(posX + BOX_WIDTH - 24 - offset * 20, box.y + 24, 20, 20), GeneralUI.commandPointIcons[i]);
				offset++;
			}
		}
		if (box.icon != null)
		{
			if (!box.acquired)
				GUI.color = new Color(1, 1, 1, 0.5f);
			GUI.DrawTexture(new Rect(posX + 3, box.y + 3, 40, 40), box.icon);
			GUI.color = Color.white;
		}
		// Strict comparisons, so the border pixels do not count as hover.
		if (mouseX > posX && mouseX < posX + BOX_WIDTH && mouseY > box.y && mouseY < box.y + BOX_HEIGHT)
		{
			hoveredSpecBox = box;
		}
		if (GUI.Button(new Rect(posX, box.y, BOX_WIDTH, BOX_HEIGHT), GeneralUI.emptyString, GeneralUI.instance.emptyStyle))
		{
			selectedSpecBox = box;
			SoundPlayer.Play(SoundPlayer.enums.uiSelect);
		}
	}
	
	/// <summary>
	/// Draws the box's stored link segments shifted by box.x and scroll, brown unless the box is
	/// selected, then an arrowhead per higher prerequisite, chosen by the same cases CreateLinks
	/// uses.
	/// </summary>
	void DrawLink (SpecialisationPanelBox box)
	{
		if (box.requires != null)
		{
			if (selectedSpecBox != box)
			{
				GUI.color = brown;
			}
			if (box.links != null)
			{
				foreach (Rect r in box.links)
				{
					GUI.DrawTexture(new Rect(box.x + r.x - (scrollX * SCROLL_SPEED), box.y + r.y, r.width, r.height), lines, ScaleMode.StretchToFill, false);
				}
			}
			foreach (SpecialisationPanelBox b in box.requires)
			{
				if (b.y < box.y)
				{
					if (b.y < box.y - BOX_HEIGHT - BOX_PADDING_Y-20)
					{
						int dY = box.y - b.y - BOX_HEIGHT - BOX_PADDING_Y;
						if (dY > 0)
						{
							float x = box.x - (scrollX * SCROLL_SPEED) + BOX_WIDTH/2;
							// Down arrow just above the box's top centre, for the long elbow case.
							GUI.DrawTextureWithTexCoords(new Rect(x - 6, box.y - 10, 12, 12), atlas, arrowDown);
						}
					}
					else if (b.x > box.x)
					{
						float x = box.x + BOX_WIDTH - (scrollX * SCROLL_SPEED);
						float y = box.y + BOX_HEIGHT / 2;
						int dX = Mathf.Abs(b.x - box.x) - BOX_WIDTH / 2;
						GUI.DrawTextureWithTexCoords(new Rect(x - 2, y - 6, 12, 12), atlas, arrowLeft);
					}
					else
					{
						int dX = Mathf.Abs(b.x - box.x) - BOX_WIDTH / 2;
						float x = box.x - dX - (scrollX * SCROLL_SPEED);
						float y = box.y + BOX_HEIGHT / 2;
						// x + dX cancels to box.x, so the right arrow sits 8 pixels left of the
						// box.
						GUI.DrawTextureWithTexCoords(new Rect(x + dX - 8, y - 6, 12, 12), atlas, arrowRight);
					}
				}
			}
			GUI.color = Color.white;
		}
	}
	
	/// <summary>
	/// A 600 by 150 panel centred horizontally on the mouse and 160 pixels above it, clamped to the
	/// screen, with name, description, effects, cost and category icons at fixed offsets.
	/// </summary>
	void DrawTooltip (SpecialisationPanelBox box)
	{
		float tooltipPosX = Mathf.Min(Screen.width - TOOLTIP_WIDTH, Mathf.Max(0, GeneralUI.mouseX - 300));
		float tooltipPosY = Mathf.Min(Screen.height- TOOLTIP_HEIGHT, Mathf.Max(0, GeneralUI.mouseY - 150 - 10));
		const int maxWidth = 586;

		GUI.Button(new Rect(tooltipPosX, tooltipPosY, TOOLTIP_WIDTH, TOOLTIP_HEIGHT), GeneralUI.emptyString, tooltipBG);
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING, tooltipPosY + TOOLTIP_PADDING, maxWidth, 20), box.name, tooltipBoldStyle);
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING, tooltipPosY + TOOLTIP_PADDING + 20, maxWidth, 20), box.description, tooltipStyle);
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING, tooltipPosY + 80, maxWidth, 20), effectsText, tooltipStyle);
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING, tooltipPosY + 80 + 16, maxWidth, 20), box.effects, tooltipStyle);
		
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING, tooltipPosY + 130, maxWidth, 20), costText, tooltipStyle);
		GUI.DrawTexture(new Rect(tooltipPosX + TOOLTIP_PADDING + 50, tooltipPosY + 130, 16, 16), GeneralUI.specsIcon);
		GUI.Label(new Rect(tooltipPosX + TOOLTIP_PADDING + 70, tooltipPosY + 130, 25, 20), box.cost, tooltipStyle);
		int offset = 0;
		GUI.Label(new Rect(tooltipPosX + 300, tooltipPosY + 130, maxWidth, 20), categoriesText, tooltipStyle);
		for (int i = 0; i < 3; i++)
		{
			if (box.specType.categories[i])
			{
				GUI.DrawTexture(new Rect(tooltipPosX + 300 + 80 + offset * 20, tooltipPosY + 130, 16, 16), GeneralUI.commandPointIcons[i]);
				offset++;
			}
		}
	}
	
	/// <summary>
	/// True if, at their requestedX, the box overlaps another placed box or link. Four tests: the
	/// box's rect padded by 20 each side against the other's rect, the padded box against each of
	/// the other's links, each pair of links unpadded, and the other's padded rect against the
	/// box's links. The box itself and unplaced boxes never block.
	/// </summary>
	public bool IsBoxBlockedByBox(SpecialisationPanelBox box, SpecialisationPanelBox other)
	{
		if (box != other && other.placed)
		{
			if (box.requestedX + BOX_WIDTH + BOX_PADDING_X > other.requestedX
			    && box.requestedX - BOX_PADDING_X < other.requestedX + BOX_WIDTH
			    && box.y + BOX_HEIGHT + BOX_PADDING_Y > other.y
			    && box.y - BOX_PADDING_Y < other.y + BOX_HEIGHT)
			{
				return true;
			}
			if (other.links != null)
			{
				foreach (Rect r in other.links)
				{
					if (box.requestedX + BOX_WIDTH + BOX_PADDING_X > other.requestedX + r.x
					    && box.requestedX - BOX_PADDING_X < other.requestedX + r.x + r.width
					    && box.y + BOX_HEIGHT + BOX_PADDING_Y > other.y + r.y
					    && box.y - BOX_PADDING_Y < other.y + r.y + r.height)
					{
						return true;
					}
					if (box.links != null)
					{
						foreach (Rect l in box.links)
						{
							if (box.requestedX + l.x + l.width > other.requestedX + r.x
							    && box.requestedX + l.x < other.requestedX + r.x + r.width
							    && box.y + l.y + l.height > other.y + r.y
							    && box.y + l.y < other.y + r.y + r.height)
							{
								return true;
							}
						}
					}
				}
			}
			if (box.links != null)
			{
				foreach (Rect r in box.links)
				{
					if (other.requestedX + BOX_WIDTH + BOX_PADDING_X > box.requestedX + r.x
						&& other.requestedX - BOX_PADDING_X < box.requestedX + r.x + r.width
						&& other.y + BOX_HEIGHT + BOX_PADDING_Y > box.y + r.y
						&& other.y - BOX_PADDING_Y < box.y + r.y + r.height)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first box in specBoxes order that blocks box, or null. With ignoreChildren,
	/// boxes holding the same tree object are skipped.
	/// </summary>
	public SpecialisationPanelBox IsBoxBlocked(SpecialisationPanelBox box, bool ignoreChildren)
	{
		foreach (SpecialisationPanelBox other in specBoxes)
		{
			if (!ignoreChildren || box.tree == null || box.tree != other.tree)
			{
				if (IsBoxBlockedByBox(box, other))
				{
					return other;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Sets requestedX for root and all its dependents to x minus offset, then tests the whole
	/// subtree; the requests stay set whatever the result.
	/// </summary>
	public bool something(SpecialisationPanelBox root, int offset)
	{
		RequestTreeMove(root, offset);
		return IsTreeBlocked(root);
	}

	/// <summary>
	/// Blocked if any node would go left of 0 or hits a box outside its tree, checked recursively
	/// through requiredFor.
	/// </summary>
	public bool IsTreeBlocked(SpecialisationPanelBox root)
	{
		if (root.requestedX < 0)
		{
			return true;
		}
		if (IsBoxBlocked(root, true) != null)
		{
			return true;
		}
		if (root.requiredFor != null)
		{
			foreach (SpecialisationPanelBox o in root.requiredFor)
			{
				if (IsTreeBlocked(o))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A box reachable along several paths is visited once per path, each time with the same
	/// offset.
	/// </summary>
	public void RequestTreeMove(SpecialisationPanelBox root, int offset)
    {
		root.requestedX = root.x - offset;
		if (root.requiredFor != null)
		{
			foreach (SpecialisationPanelBox box in root.requiredFor)
			{
				RequestTreeMove(box, offset);
			}
		}
	}

	/// <summary>
	/// Commits requestedX to x for root and every dependent, recursively.
	/// </summary>
	public void MoveTree(SpecialisationPanelBox root)
	{
		MoveBox(root);
		if (root.requiredFor != null)
		{
			foreach (SpecialisationPanelBox o in root.requiredFor)
			{
				MoveTree(o);
			}
		}
	}

	public void CancelRequestTreeMove(SpecialisationPanelBox root)
	{
		root.requestedX = root.x;
		if (root.requiredFor != null)
		{
			foreach (SpecialisationPanelBox o in root.requiredFor)
			{
				CancelRequestTreeMove(o);
			}
		}
	}

	public void MoveBox (SpecialisationPanelBox box, int x)
	{
		box.requestedX = x;
		MoveBox (box);
	}

	/// <summary>
	/// Commits requestedX as the box's x; callers set requestedX first.
	/// </summary>
	public void MoveBox(SpecialisationPanelBox box)
	{
		if (box.links != null)
		{
			for (int i = 0; i < box.links.Count; i++)
			{
				Rect l = box.links[i];
				l.x = l.x - box.x + box.requestedX;
			}
		}
		box.x = box.requestedX;
	}

	/// <summary>
	/// Rebuilds the whole layout for the current faction.
	/// </summary>
	public void Refresh()
    {
		SelectFaction(selectedFaction);
	}

	/// <summary>
	/// Active means the type targets the faction's type and the campaign's hiddenSpecTypes does not
	/// hide it for this faction; a null map or no entry for the faction hides nothing.
	/// </summary>
	bool IsSpecialisationTypeActive(SpecialisationType type, Faction faction)
    {
		if (type.factionTypes.Contains(faction.factionType))
        {
			if (App.game.campaign.definition.hiddenSpecTypes == null || !App.game.campaign.definition.hiddenSpecTypes.ContainsKey(faction) || !App.game.campaign.definition.hiddenSpecTypes[faction].Contains(type))
			{
				return true;
			}
		}

		return false;
    }
}
