/*
 * Draws custom-skinned vertical and horizontal scrollbars with immediate-mode GUI, adding step
 * buttons and mouse-wheel scrolling, and returns the updated position. Start caches button and
 * thumb sizes from the styles' background textures, so it must run before Vertical or Horizontal.
 * Those calls also overwrite the shared GUI.skin scrollbar styles. The caller stores the returned
 * position and passes it back on the next GUI pass.
 */
using UnityEngine;
public class ScrollBars : MonoBehaviour {
	public Texture2D scrollBgV;
	public GUIStyle scrollBarV;
	public GUIStyle scrollBarVupbutton;
	public GUIStyle scrollBarVdownbutton;
	public GUIStyle scrollBarVthumb;

	public Texture2D scrollBgH;
	public GUIStyle scrollBarH;
	public GUIStyle scrollBarHleftbutton;
	public GUIStyle scrollBarHrightbutton;
	public GUIStyle scrollBarHthumb;

	/// <summary>
	/// Pixel sizes cached by Start, so buttons and thumbs are laid out at their textures' native
	/// size.
	/// </summary>
	int buttonVWidth,buttonVLength,buttonHWidth,buttonHLength;
	int barVHeight,barVWidth,barHHeight,barHWidth;
	/// <summary>
	/// Pixels by which the track is extended past each end, overlapping the buttons.
	/// </summary>
	public int barHeightBorderCompensation, barWidthBorderCompensation;

	void Start () {
		scrollBgH.wrapMode=TextureWrapMode.Clamp;
		scrollBgV.wrapMode=TextureWrapMode.Clamp;
		buttonVWidth=scrollBarVupbutton.normal.background.width;
		buttonVLength=scrollBarVupbutton.normal.background.height;

		buttonHWidth=scrollBarHleftbutton.normal.background.width;
		buttonHLength=scrollBarHleftbutton.normal.background.height;

		barVHeight=scrollBarVthumb.normal.background.height;
		barVWidth=scrollBarVthumb.normal.background.width;

		barHHeight=scrollBarHthumb.normal.background.height;
		barHWidth=scrollBarHthumb.normal.background.width;
	}
	
	public float Vertical(int x,int y, int width,int height, float min,float max, float position,float size) {
		return Vertical(x, y, width, height, min, max, position, size, 1f);
	}

	public float Vertical(int x,int y, int width, int height, float min,float max, float position,float size,float scrollSpeed) {
		// Leaves only the track between the buttons: height 200 with 20-pixel buttons gives a
		// 160-pixel track starting at y+20.
		height -= buttonVLength * 2;
		// Keeps the range at least as large as the visible size.
		if(max<size) max=size;
		// Each click moves one unit, ignoring scrollSpeed.
		if(GUI.Button(new Rect(x,y,buttonVWidth,buttonVLength),string.Empty,scrollBarVupbutton) && position>min) position--;
		if(GUI.Button(new Rect(x,y+height+buttonVLength,buttonVWidth,buttonVLength),string.Empty,scrollBarVdownbutton) && position<max) position++;
		if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
			// The wheel area extends width pixels left of the bar, so hovering over the scrolled
			// content also scrolls.
			if(Event.current.mousePosition.x>(x-width)) {
				if(Event.current.mousePosition.x<(x+buttonVWidth)) {
					if(Event.current.mousePosition.y>y) {
						if(Event.current.mousePosition.y<(y+height+buttonVLength*2)) {
							// Dividing by the absolute value keeps only the sign, so each wheel
							// event moves exactly scrollSpeed units; wheel up lowers the position.
							position-=(Input.GetAxis("Mouse ScrollWheel")/Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")))*scrollSpeed;	
							if(position<min) position=min;
							else if(position>max) position=max;
						}
					}
				}
			}
		}
		
		GUI.skin.verticalScrollbar=scrollBarV;
		GUI.skin.verticalScrollbarThumb=scrollBarVthumb;

		// The texture is drawn at native scale; with Clamp set in Start, extra length repeats edge
		// pixels instead of tiling.
		if(scrollBgV!=null) GUI.DrawTextureWithTexCoords(new Rect(x,y+buttonVLength,scrollBgV.width,height),scrollBgV,new Rect(0,0,1,(float)height/(float)scrollBgV.height));

		position=GUI.VerticalScrollbar(new Rect(x,y+buttonVLength-barHeightBorderCompensation,barVWidth,height+barHeightBorderCompensation*2),position,size,min,max);
		return position;
	}
	
	public float Horizontal(int x,int y, int width,int height, float min,float max, float position,float visibleWidth) {
		// Reduces width to the track between the left and right buttons.
		width -= buttonHLength * 2;
		if(GUI.Button(new Rect(x,y,buttonHWidth,buttonHLength),string.Empty,scrollBarHleftbutton) && position>min) position--;
		if(GUI.Button(new Rect(x+width+buttonHWidth,y,buttonHWidth,buttonHLength),string.Empty,scrollBarHrightbutton) && position<max) position++;
		if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
			if(Event.current.mousePosition.x>x) {
				if(Event.current.mousePosition.x<(x+width+buttonHWidth*2)) {
					// A positive height makes the wheel area extend above the bar, while a
					// negative height makes it extend below.
					if((height>0 && Event.current.mousePosition.y>y-height && Event.current.mousePosition.y<y+buttonHLength) ||
						(height<0 && Event.current.mousePosition.y>y  && Event.current.mousePosition.y<y+buttonHLength-height)) {
						// Here the wheel always moves one unit, since there is no speed parameter.
						position-=(Input.GetAxis("Mouse ScrollWheel")/Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")));	
						if(position<min) position=min;
						else if(position>max) position=max;
					}
				}
			}
		}
		
		//Adjust skin settings
		GUI.skin.horizontalScrollbar=scrollBarH;
		GUI.skin.horizontalScrollbarThumb=scrollBarHthumb;
		
		GUI.DrawTextureWithTexCoords(new Rect(x+buttonHLength,y,width,scrollBgH.height),scrollBgH,new Rect(0,0,(float)width/(float)scrollBgH.width,1));
		
		position=GUI.HorizontalScrollbar(new Rect(x+buttonHWidth-barWidthBorderCompensation,y,width+barWidthBorderCompensation*2,barHHeight),position,visibleWidth,min,max);

		return position;
	}
}
