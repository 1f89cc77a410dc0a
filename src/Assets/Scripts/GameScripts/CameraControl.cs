using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class CameraControl : MonoBehaviour {
	CameraController[] controllers; //every camera controller attached to camera

	public bool controlsActive = true; 		//if camera control is active
	public bool zoomActive = true;

	bool cameraActive; 	//true if any camera controller gave camera position
	public Transform cameraFocusTransform;

	public float distance;
    public bool freeCamera = false;
    public bool videoMode = false;

	int maxZoom = 37;
	int minZoom = 20;
	public static int defaultZoomLevel = 30;
    public static int defaultMinZoom = 20;
    public static int defaultMaxZoom = 37;
    public static int defaultMaxZoomEditor = 100;
	float zoomLevel = 30;

	public int followUnit = -1;

	public bool refocusing = false;
	Vector3 focusFrom;
	Vector3 focusTo;
	float focusStartTime;
	float refocusLength;
	
	public float visTop; 	//max heigth visible on ground plane
	public float visBot; 	//min visible
	public float visHorTop;
	public float visHorBot;
	public float hFOV; 		//camera horizontal field of view
	public float someAngle;

    public bool dragging;
    public float totalZoomChange;
    public float zoomPercentage;

    int m_frameCounter = 0;
    float m_timeCounter = 0.0f;
    float m_lastFramerate = 0.0f;
    float m_refreshTime = 0.5f;

    void Awake() {
        cameraFocusTransform = this.transform;			//set camera focus (point in terrain that is in center of view) to actual object focus initially
		distance = Vector3.Distance(Camera.main.transform.position, cameraFocusTransform.position);

        if (App.mode != App.modes.editor) {
            this.enabled = false;
        }

		controllers = GetComponents<CameraController>();		//get list of controllers for moving camera

                                                                //sort controllers list by priority
		Array.Sort(controllers, delegate(CameraController x, CameraController y) {
			return x.priority.CompareTo(y.priority);
		});

		if (Screen.width/2000 < Screen.height/1200) {
			minZoom = (int)(defaultMinZoom * Screen.width/2000);
		}
		else {
			minZoom = (int)(defaultMinZoom * Screen.height/1200); 
		}
	}

	public void Init() {
		cameraFocusTransform.position = new Vector3(App.map.mapWidth/2f, 0, App.map.mapHeight/2f);
		Cursor.visible = true;
		Camera.main.orthographicSize = 5;
		zoomLevel = defaultZoomLevel;
		SetCameraRect();

		if (App.mode == App.modes.editor) { 
			maxZoom = defaultMaxZoomEditor;
		}
		else {
			maxZoom = defaultMaxZoom;
		}
	}

    public int GetFPS() {
        return Mathf.RoundToInt(m_lastFramerate);
    }
	
	void Update() {
        if (m_timeCounter < m_refreshTime) {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else {
            //This code will break if you set your m_refreshTime to 0, which makes no sense.
            m_lastFramerate = (float)m_frameCounter / m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
        }


        if (App.map.modes.IsOverviewMode()) {              //no need to control camera if we are in overview mode
			return;
		}

		cameraActive = false;
		Vector3 totalCameraTranslateVector = new Vector3(0,0,0);
		totalZoomChange = 0;

		for (int i = 0; i < controllers.Length; i++) {          //call all controllers and get combined translation vectors and zoom change
			Vector3 tempMovementVector;
			float tempZoomVector;

			cameraActive = controllers[i].GetCameraTranslation(out tempMovementVector, out tempZoomVector);

			totalCameraTranslateVector += tempMovementVector;
			totalZoomChange += tempZoomVector;
		}

        if (cameraActive) {                     //if controllers were active, we are not refocusing anymore
            refocusing = false;
        }

		transform.Translate(totalCameraTranslateVector); 	//move camera focus transform

		if (totalZoomChange != 0) {			//if zoom was changed
			float tempDistance = distance;
            distance = Vector3.Distance(Camera.main.transform.position, cameraFocusTransform.position); //get new distance

			if (distance - totalZoomChange > maxZoom) {	//if zoom change wold be too big/small set it to max/min allowed
				totalZoomChange = distance - maxZoom;
			}
			else if (distance - totalZoomChange < minZoom) {
				totalZoomChange = distance - minZoom;
			}

			Camera.main.transform.Translate(transform.forward * totalZoomChange);		//actually change zoom
			Camera.main.orthographicSize -= totalZoomChange * 0.16f;
            zoomLevel = distance - totalZoomChange;
            zoomPercentage = (zoomLevel - minZoom) / (maxZoom - minZoom);
			GetVisibleArea();
            Minimap.UpdateRectacle();

			if (distance < 30 || tempDistance < 30) { 
				float newScale = GetUnitPlateScale();	//get new UI element size multiplyer
                try { 
                    IList<Unit> units = App.game.scenario.State(App.game.actualGameState).units;
                    for(int i = 0; i < units.Count; i++){                      //update PopElement (unit icon) scale for all units
                        if (units[i].IsDeployed()) {
                            units[i].visuals.visualStyle.plate.UpdateScale(newScale);
                        }
                    }
                }
                finally { }
            }

			if (Settings.unitScaling == 1) {
                try {
                    IList<Unit> units = App.game.scenario.State(App.game.actualGameState).units;
                    for(int i = 0; i < units.Count; i++){           //also if units are scalable update their scale
                        if (units[i].IsDeployed()) {
                            units[i].visuals.UpdateViewMode(true);
                        }
                    }
                }
                finally { }
            }
			
			if (dragging) {                 //if we are in the process of dragging, update startpoint for raw camera drag controller
				CameraMouseDragControl.StaticUpdateStartPoint();
			}
		}
		
		Refocus();                          //if we want to refocus, move focus transform

		if (followUnit == -1) {             //if camera is not following a unit check scroll limits, otherwise move to the unit

			CheckScrollLimits();
		}
		else {
			Camera.main.transform.parent.position = App.game.scenario.GetUnitById(followUnit, App.game.actualGameState).visuals.gameObject.transform.position;
		}
	}

	public void LookAt(Hex hex) {
		refocusing = true;
		focusTo = hex.coordinates;
		focusFrom = Camera.main.transform.parent.position;
		focusStartTime = Time.time;
		refocusLength = Vector3.Distance(focusFrom, focusTo);
	}
	
    public void JumpTo(Hex hex) {
        JumpTo(hex.coordinates.x, hex.coordinates.z);
    }
    
    public void JumpTo(float x, float y) {
        if(Recording.CameraFocusEnabled()){
            return;
        }

        Camera.main.transform.parent.position = new Vector3(x, 0, y);   //instantly move camera to hex
    }

	void Refocus() {
		if (refocusing) {
            if (freeCamera) {
                refocusing = false;
                return;
            }

			if (Vector3.Distance(Camera.main.transform.parent.position, focusTo) < 0.1f) {
				Camera.main.transform.parent.position = focusTo;
				refocusing = false;

				return;
			}

			float focusTime = (Settings.scrollSpeed * 2.0f);

			float distCovered = (Time.time - focusStartTime) * focusTime;
			float fracJourney = distCovered / refocusLength;
			
			Camera.main.transform.parent.position = Vector3.Lerp(focusFrom, focusTo, fracJourney);
		}
	}

	public void SetCameraZoom(float zoom) {
		zoomLevel = zoom;
		float tempDistance = Vector3.Distance(cameraFocusTransform.position, Camera.main.transform.position);
		Camera.main.transform.Translate(Vector3.forward * (tempDistance - zoom));
		Camera.main.orthographicSize -= (tempDistance - zoom) * 0.16f;
	}

	public float GetCameraZoom() {
		return zoomLevel;
	}

	public void SetCameraRect() {
		SetCameraRect(new Rect(0, 0, 1, 1));
	}

	public void SetCameraRect(Rect rect) {
		Camera.main.rect = rect;                                    //update camera rect

		hFOV = 2 * Functions.Atan(Functions.Tan(Camera.main.fieldOfView/2) * Camera.main.aspect); //update hFOV

		someAngle = 180 - hFOV/2 - 90;
		
		GetVisibleArea();                                           //and related stuff
	}

	public void GetVisibleArea() {
		float distance = Vector3.Distance(Camera.main.transform.position, cameraFocusTransform.position);
		visBot = distance/0.8433914f	* 0.13052648f;
		visTop = distance/0.6755902f	* 0.13052619f;

		float visLeftRight = distance/0.8433914f * 0.76604444f;
		visHorBot = visLeftRight/Functions.Sin(someAngle) * Functions.Sin(hFOV/2);
		visLeftRight = distance/0.6755902f * 0.76604444f;
		visHorTop = visLeftRight/Functions.Sin(someAngle) * Functions.Sin(hFOV/2);
	}

	//function for checking if we are trying to scroll map outside of map borders
	public void CheckScrollLimits() { 

		//check top and bottom limits of scrolling
		//scrollBorderOffset.y * zoomLevel / maxZoom * popuUpHeightOffset = camera images offset height in pixels

		float scrollBotHeight = (visBot - 12 * zoomLevel / maxZoom * GeneralUI.popupHeightOffset / (Screen.height * Camera.main.rect.height)); 	//offset ground plane heigh from which we would need to scroll
		float scrollTopHeight = (visTop - 12 * zoomLevel / maxZoom * GeneralUI.popupHeightOffset / (Screen.height * Camera.main.rect.height));

		float widthOffset = visHorBot - (1 * zoomLevel / maxZoom); 

		bool horLimitHit = false;
		bool verLimitHit = false;

		if ((scrollBotHeight+scrollTopHeight) < App.map.mapHeight) { 		//if we can scroll in vertial directions:
			if (cameraFocusTransform.position.z - scrollBotHeight < 0) { 		//if upper limit of scroll is beyond the top map border scroll back
				cameraFocusTransform.position = new Vector3(cameraFocusTransform.position.x, 0, scrollBotHeight+0.0001f);
                verLimitHit = true;
			}
			else if (cameraFocusTransform.position.z + scrollTopHeight > App.map.mapHeight) { // if lower limit of scroll is beyond the bottom map border scroll back
				cameraFocusTransform.position = new Vector3(cameraFocusTransform.position.x, 0, App.map.mapHeight-scrollTopHeight-0.0001f);
                verLimitHit = true;
			}	
		} 
		else {																// else make sure camera is positioned in the middle of the map
			cameraFocusTransform.position = new Vector3(cameraFocusTransform.position.x, 0, App.map.mapHeight*scrollBotHeight / (scrollBotHeight+scrollTopHeight));
            verLimitHit = true;
		}


		//check left and right limits of scroll
		//scrollBorderOffset.x * zoomLevel / maxZoom = camera images offset width in pixels

		if ((widthOffset*2) < App.map.mapWidth) { 		//if we can scroll in horizontal directions
			if (cameraFocusTransform.position.x - widthOffset < 0) { 		//if right limit of scroll is beyond the left map border scroll back
				cameraFocusTransform.position = new Vector3(widthOffset+0.0001f, 0, cameraFocusTransform.position.z);
                horLimitHit = true;
			}
			else if (cameraFocusTransform.position.x + widthOffset > App.map.mapWidth) { // if left limit of scroll is beyond the right map border scroll back
				cameraFocusTransform.position = new Vector3(App.map.mapWidth-widthOffset-0.0001f, 0, cameraFocusTransform.position.z);
                horLimitHit = true;
			}	
		} 
		else {																// else make sure camera is positioned in the middle of the map
			cameraFocusTransform.position = new Vector3(App.map.mapWidth/2f, 0, cameraFocusTransform.position.z);
            horLimitHit = true;
		}

        //if we are being refocused, but camera doesn't need to move since it is within the map, stop refocusing
        if (refocusing == true) { 
            if (horLimitHit || cameraFocusTransform.position.x == focusTo.x) {
                if (verLimitHit || cameraFocusTransform.position.z == focusTo.z) {
                    refocusing = false;
                }
            }

        }
	}

	public float GetUnitPlateScale() {	//function for calculating by how much PopElement (unit symbol) should be scaled
		float newScale = 30;

        if (App.map.cameraControl.distance < 30) {
			newScale = 30 - (30 - App.map.cameraControl.distance);
		}

		newScale =  newScale/30;

		return newScale;
	}

    public void SetCameraMode2D(bool projection2D) {
        
        Settings.projection2D = projection2D;
        
        if (projection2D) {
            App.map.tacticalCamera.orthographic = true;
        }
        else {
            App.map.tacticalCamera.orthographic = false;
        }

        // force update of minimap camera indicator
        Minimap.UpdateRectacle();
    }
}
