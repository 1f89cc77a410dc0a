/*
 * Draws a single tooltip near the mouse, with an optional second row of signed values and icons
 * after an effect label. Callers call a Set variant each frame while hovering; Set lays out text
 * and sizes only when the key, the icon array reference or a forced update differs. Display
 * positions the box above the cursor, clamps it to the screen, draws it and clears visible, so the
 * tooltip disappears unless Set is called again before the next draw. All state is static and
 * reaches the component's styles and textures through the instance assigned in Awake.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; static members use it for styles, textures and enabling the component.
	/// </summary>
	private static Tooltip instance;

	public static bool visible = false;
	/// <summary>
	/// Raw key of the current layout, compared in Set to skip recomputation; localised holds its
	/// translated text.
	/// </summary>
	private static string content;
	private static string localised;

	private static string effectText;

	private static Vector2 dimensions;
	public static GUIStyle tooltipStyle;
	public GUIStyle textStyle;
	public GUIStyle valueStyle;
    /// <summary>
    /// Pixel width of the effect label in valueStyle; the value row starts after it.
    /// </summary>
    private static int effectTextLength;

    private static int iconHeight;
	public Texture2D[] iconSet;
	/// <summary>
	/// Indices into iconSet, parallel to values and spacing; null means a text-only tooltip.
	/// </summary>
	private static int[] icons;

    private static string[] values;

    /// <summary>
    /// Cumulative widths: spacing[i] is the sum of value widths 0 to i plus 2 pixels for each
    /// value.
    /// </summary>
    private static float[] spacing;

	private static float mouseX;
	private static float mouseY;
	private const int defaultHorizontalOffset = 10;
	/// <summary>
	/// Pixels between the tooltip's bottom edge and the cursor.
	/// </summary>
	private static int horizontalOffset = defaultHorizontalOffset;

	private static bool forceUpdate = false;
	
	private const int firstSpace = 16;
    private const int iconsSpacing = 30;

	private const int iconWidth = 16;

	/// <summary>
	/// Display draws only while this is not above GeneralUI.depth.
	/// </summary>
	public static int depth = 0;

	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		// Replaces any inspector-assigned set; index order matters because Set with cost, strength
		// and experience uses ids 0, 4 and 5.
		iconSet = new Texture2D[6];
		iconSet[0] = Memory.LoadUITexture("Graphics/UI/resource_funds.png");
		iconSet[1] = Memory.LoadUITexture("Graphics/UI/resource_landsupply.png");
		iconSet[2] = Memory.LoadUITexture("Graphics/UI/resource_navalsupply.png");
		iconSet[3] = Memory.LoadUITexture("Graphics/UI/resource_airsupply.png");
		iconSet[4] = Memory.LoadUITexture("Graphics/UI/strength_icon.png");
		iconSet[5] = Memory.LoadUITexture("Graphics/UI/experience_icon.png");

		// A 2-pixel border keeps the background's edges unstretched when the box is resized.
		tooltipStyle = new GUIStyle();
		tooltipStyle.border.left = 2;
		tooltipStyle.border.right = 2;
		tooltipStyle.border.top = 2;
		tooltipStyle.border.bottom = 2;
		tooltipStyle.normal.background = Memory.LoadUITexture("Graphics/UI/tooltip.png");
		tooltipStyle.padding.left = 0;
		tooltipStyle.padding.right = 0;
		tooltipStyle.padding.top = 5;
		tooltipStyle.padding.bottom = 0;
		tooltipStyle.richText = false;
		tooltipStyle.alignment = TextAnchor.UpperCenter;

        // The first icon's height sets the height of the value row.
        iconHeight = iconSet[0].height;

        CalculateEffectTextLength();
	}

    /// <summary>
    /// Rebuilds the label from the current localisation and measures it; needs instance and its
    /// valueStyle.
    /// </summary>
    public static void CalculateEffectTextLength()
    {
        effectText = Localisation.GetLocalText("tooltip_effect") + ":";
        effectTextLength = (int)instance.valueStyle.CalcSize(new GUIContent(effectText)).x;
    }

	public static void Display()
	{
		if(visible && depth <= GeneralUI.depth)
		{
			mouseX = Event.current.mousePosition.x;
			mouseY = Event.current.mousePosition.y;
			
			// Centres on the cursor and clamps to the screen, e.g. width 200 at mouseX 50 gives
			// -50, clamped to 0.
			float x = mouseX-dimensions.x/2;
			if(x > Screen.width-dimensions.x)
			{
				x = Screen.width-dimensions.x;
			}
			if(x < 0)
			{
				x = 0;
			}
			// Places the box above the cursor, clamped to the top edge.
			float y = mouseY-dimensions.y-horizontalOffset;
			if(y < 0)
			{
				y = 0;
			}

			GUI.Label(new Rect(x, y, dimensions.x, dimensions.y), localised, tooltipStyle);

            if (icons != null)
            {
                GUI.Label(new Rect(x + 6, y + iconHeight + 7, dimensions.x, iconHeight), effectText, instance.textStyle);

                for(int i = 0; i < icons.Length; i++)
                {
                    if (i > 0)
                    {
                        // Value i starts after the earlier cumulative width plus 30 pixels per
                        // earlier icon, with its icon at spacing[i]. With label width 60 and
                        // values 20 and 25 wide, spacing is 22 and 49; value 1 lands at x+128 and
                        // its icon at x+157.
                        GUI.Label(new Rect(x + effectTextLength + firstSpace + spacing[i - 1] + iconsSpacing * i, y + iconHeight + 7, spacing[i] - spacing[i - 1], iconHeight), values[i], instance.valueStyle);
                        GUI.DrawTexture(new Rect(x + effectTextLength + firstSpace + 2 + spacing[i] + iconsSpacing*i, y + iconHeight + 6, iconWidth, instance.iconSet[icons[i]].height), instance.iconSet[icons[i]], ScaleMode.ScaleToFit, true);
                    }
                    else
                    {
                        GUI.Label(new Rect(x + effectTextLength + firstSpace, y + iconHeight + 7, spacing[i], iconHeight), values[i], instance.valueStyle);
                        GUI.DrawTexture(new Rect(x + effectTextLength + firstSpace + spacing[i], y + iconHeight + 6, iconWidth, instance.iconSet[icons[i]].height), instance.iconSet[icons[i]], ScaleMode.ScaleToFit, true);
                    }
                }
            }
			
			// Cleared after each draw, so Set must be called again every frame.
			visible = false;
		}
		else
		{
			// Runs when nothing was set this frame or depth is above GeneralUI.depth.
			instance.enabled = false;
		}
	}

	/// <summary>
	/// Returns when setDepth is above GeneralUI.depth; otherwise behaves like Set(tip).
	/// </summary>
	public static void SetDepth(string tip, int setDepth)
	{
		if(setDepth > GeneralUI.depth)
		{
			return;
		}

		Set(tip, null, null, defaultHorizontalOffset);
	}

	/// <summary>
	/// Takes "key,cost": e.g. "key,25" shows key with the funds icon and "+25". int.Parse throws if
	/// the second part is not an integer; parts after it are ignored.
	/// </summary>
	public static void SetCombined(string tip)
	{
		string[] bits = tip.Split(',');
		if(bits.Length == 1)
		{
			Set(tip, null, null, defaultHorizontalOffset);
		}
		else
		{
			Set(bits[0], new int[]{0}, new int[]{int.Parse(bits[1])}, defaultHorizontalOffset);
		}
	}

    public static void Set(string tip)
    {
        Set(tip, null, null, defaultHorizontalOffset);
    }

	public static void SetWithOffset(string tip, int offset)
	{
		Set(tip, null, null, offset);
	}

    public static void Set(string tip, int setCost)
    {
		Set(tip, new int[]{0}, new int[]{setCost}, defaultHorizontalOffset);
    }

    public static void Set(string tip, int setCost, int setStrength, int setExperience)
    {
        // Zero values are left out, e.g. cost 5, strength 0, experience 3 give ids {0,5} and
        // values {5,3}.
        int length = ((setCost != 0) ? 1 : 0) + ((setStrength != 0) ? 1 : 0) + ((setExperience != 0) ? 1 : 0);

        int[] ids = new int[length];
        int[] vals = new int[length];

        int i = 0;

        if (setCost != 0)
        {
            ids[i] = 0;
            vals[i] = setCost;
            i++;
        }

        if (setStrength != 0)
        {
            ids[i] = 4;
            vals[i] = setStrength;
            i++;
        }

        if (setExperience != 0)
        {
            ids[i] = 5;
            vals[i] = setExperience;
            i++;
        }

		if(ids.Length != 0)
		{
			Set (tip, ids, vals, defaultHorizontalOffset);
		}
		else
		{
			Set (tip, null, null, defaultHorizontalOffset);
		}
    }
	
	/// <summary>
	/// A tip equal to GeneralUI.emptyString is ignored and leaves visibility unchanged.
	/// </summary>
	public static void Set(string tip, int[] iconIds, int[] iconValues, int offset)
	{
		if(tip == GeneralUI.emptyString)
		{
			return;
		}
		
		instance.enabled = true;
		visible = true;

		// iconIds is compared by reference, so the helpers that build new arrays on each call
		// cause a fresh layout on every call.
		if(tip != content || forceUpdate || iconIds != icons)
		{
			icons = iconIds;
			forceUpdate = false;
			
			horizontalOffset = offset;
			content = tip;
			localised = Localisation.GetLocalText(tip);
			// Measured with the default label skin, then padded by 10 and 5 pixels when there are
			// no icons.
			dimensions = GUI.skin.label.CalcSize(new GUIContent(localised));

            if (iconIds == null)
            {
                dimensions.x += 10;
				dimensions.y += 5;
            }
            else
            {
                values = new string[iconValues.Length];
                spacing = new float[iconValues.Length];
                for (int i = 0; i < iconValues.Length; i++)
                {
                    // Non-negative values get a plus sign, e.g. 0 becomes "+0" and -3 stays "-3";
                    // icon 5 also gets "%".
                    if (iconValues[i] >= 0)
                    {
                        values[i] = "+" + iconValues[i];
                    }
                    else
                    {
                        values[i] = iconValues[i].ToString();
                    }
                    if (icons[i] == 5)
                    {
                        values[i] += "%";
                    }
                    if (i > 0)
                    {
                        spacing[i] = GUI.skin.label.CalcSize(new GUIContent(values[i])).x + spacing[i - 1] + 2;
                    }
                    else
                    {
                        spacing[i] = GUI.skin.label.CalcSize(new GUIContent(values[i])).x + 2;
                    }
                }

                // Needs at least one value; the width needed is the label width plus 16 spacing,
                // 16 icon width, the last cumulative width and 30 per extra icon, plus a 10-pixel
                // margin.
                if (dimensions.x < effectTextLength + firstSpace + iconWidth + spacing[iconValues.Length - 1] + (iconValues.Length - 1) * iconsSpacing)
                {
                    dimensions.x = effectTextLength + firstSpace + iconWidth + spacing[iconValues.Length - 1] + (iconValues.Length - 1) * iconsSpacing + 10;
                }
                else
                {
                    dimensions.x += 10;
                }
                // Adds the value row's height plus 7 pixels.
                dimensions.y += 7 + iconHeight;
            }
		}
	}

	/// <summary>
	/// Makes the next Set relayout even for an unchanged key, for example after the language has
	/// changed.
	/// </summary>
	public static void ForceUpdate()
	{
		forceUpdate = true;
	}
}
