/*
 * Draws a unit's plate, which is a backing quad plus child icon quads for nation, strength, supply
 * and experience, and an optional commander emblem; each icon shows one cell of an atlas, picked
 * by rewriting its mesh UVs. Init must run first: it binds the unit, finds the child icons,
 * assigns materials, caches the backing UVs and runs the update methods. The Update methods read
 * the unit's state and the actual game state, and UpdateSupply always ends by shifting the backing
 * UVs through UpdatePlate. Fading uses the shared alpha field: PrepareFade switches to alpha
 * shaders, Fade steps alpha once per call, and SetAlpha either restores shared materials at full
 * opacity or writes alpha-tinted colors.
 */
using UnityEngine;

public class UnitPlate : MonoBehaviour {

	/// <summary>
	/// Compared against the types enum: models (0) uses the alliance plate material and turns to
	/// face the camera, while counter (1) uses fixed scales depending on the map mode.
	/// </summary>
	public int type;

	public enum types {models, counter}

	const int NATION = 0;
	const int STRENGTH = 1;
	const int SUPPLY = 2;
	const int EXPERIENCE = 3;
	const int COMMANDER = 4;

	/// <summary>
	/// Indexed by the constants above. Init fills only the first four slots; the COMMANDER slot
	/// stays null until UpdateCommander finds a commander.
	/// </summary>
	Transform[] icons = new Transform[5];
	GameObject constructCounter;

	Unit unit;
	/// <summary>
	/// The backing mesh UVs as they were in Init. UpdatePlate offsets from this copy rather than
	/// from the current mesh, so repeated calls never add up their shifts.
	/// </summary>
	Vector2[] uvs;

	/// <summary>
	/// Current fade opacity. At 1 the renderers use shared materials; below 1 they use per-renderer
	/// material instances tinted with this alpha.
	/// </summary>
	float alpha = 1.0f;
	/// <summary>
	/// Last strength and supply tints, kept so that fading can change only their alpha and leave
	/// their RGB as it is.
	/// </summary>
	Color strenghColor = Color.white;
	Color supplyColor = Color.white;

	/// <summary>
	/// In the supply-level branch of UpdateSupply this selects a cell of the 2x2 supply atlas.
	/// </summary>
	int supplyIndex;

    float fadeSpeed;
    /// <summary>
    /// Fade direction: positive fades in, negative fades out, 0 means idle. Fade and SetAlpha reset
    /// it to 0 when alpha reaches 0 or 1.
    /// </summary>
    public int fade;

	public void Init (Unit unit) {
		this.unit = unit;

        icons[NATION] = transform.Find("nation");
        icons[STRENGTH] = transform.Find("strength");
        icons[SUPPLY] = transform.Find("supply");
        icons[EXPERIENCE] = transform.Find("experience");

        if (type == (int)types.models)
		{
            GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.unitPlate;

            // With no camera control the scale stays as it was in the prefab.
            if (App.map.cameraControl != null) {
                UpdateScale(App.map.cameraControl.GetUnitPlateScale());
            }
		}

        icons[NATION].GetComponent<Renderer>().sharedMaterial = unit.faction.plateMaterial;
        icons[STRENGTH].GetComponent<Renderer>().sharedMaterial = App.map.plateStrengthMaterial;
        icons[EXPERIENCE].GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.unitPlate;

        SetSupplyIconMaterial();

        // This must be cached before UpdateIcons, because UpdateSupply ends in UpdatePlate, which
        // builds its new UVs from this array.
        uvs = transform.GetComponent<MeshFilter>().mesh.uv;

		UpdateIcons();
        UpdateExperience();
        // UpdateCommander also reapplies the supply material and runs UpdateSupply again.
        UpdateCommander();

        if (type == (int)types.models)
        {
            FaceCamera();
        }
        else {
            // Counters in map modes 1 and 3 are stretched to 1.2 on z, the same as UpdateScale
            // does.
            if (Settings.mapMode == 3 || Settings.mapMode == 1)
            {
                transform.localScale = new Vector3(1.0f, 1.0f, 1.2f);
            }
        }
    }

    /// <summary>
    /// When counters are enabled the argument is ignored. Otherwise the camera scale is cut by 10%,
    /// so a scale of 2.0 gives 1.8.
    /// </summary>
    public void UpdateScale(float scale) {

        if (Settings.enableCounters)
        {
            if (Settings.mapMode == 3 || Settings.mapMode == 1)
            {
                transform.localScale = new Vector3(1.0f, 1.0f, 1.2f);
            }
            else {
                transform.localScale = Vector3.one;
            }
        }
        else {
            transform.localScale = Vector3.one * scale * 0.9f;
        }
    }

	public void UpdateIcons ()
	{
		UpdateNation();
		UpdateStrength();
		UpdateSupply();
	}

	/// <summary>
	/// Picks a variant of the backing plate by offsetting the cached UVs. Models shift down by 0.25
	/// when the supply icon is visible and by another 0.5 when core is not -1, so the shift goes up
	/// to 0.75. Counters shift right by 0.5 when core is not -1.
	/// </summary>
	public void UpdatePlate ()
	{
		float h = 0;
		
        if (type == (int)types.models)
        {
			if(icons[SUPPLY].GetComponent<Renderer>().enabled) {
				h = 0.25f;
			}

			if(unit.core != -1) {
				h += 0.5f;
			}

			Vector2[] uv = new Vector2[uvs.Length];
			for(int i=0;i< uvs.Length;i++) {
				uv[i] = new Vector2(uvs[i].x, uvs[i].y - h);
			}

			transform.GetComponent<MeshFilter>().mesh.uv = uv;

		} else {
			if(unit.core != -1) {
				h = 0.5f;
			}

			Vector2[] uv = new Vector2[uvs.Length];
			for(int i=0;i< uvs.Length;i++) {
				uv[i] = new Vector2(h + uvs[i].x, uvs[i].y);
			}

			transform.GetComponent<MeshFilter>().mesh.uv = uv;
		}
	}

	/// <summary>
	/// Picks a quadrant of a 2x2 nation atlas. The upper row (y 0.5) is used when steps is 0 or
	/// less, and there the right column comes from ap 0 or efficiency below 10. With positive steps
	/// the right column needs ap 0, a type ap above 0 and efficiency below 10, all together.
	/// </summary>
	public void UpdateNation ()
	{
		float x = 0;
		float y = 0;

		if(unit.state.steps <= 0) {
			y = 0.5f;

			if(unit.state.ap == 0 ||  unit.state.efficiency < 10) {
				x = 0.5f;
			}
		} else {
			if(unit.state.ap == 0 && unit.state.unitType.stats.ap > 0 &&  unit.state.efficiency < 10) {
				x = 0.5f;
			}
		}

		// The four corners are written in the same order as every other icon quad in this class.
		icons[NATION].GetComponent<MeshFilter>().mesh.uv = new Vector2[] {new Vector2(x, y), new Vector2(x + 0.5f, y), new Vector2(x, y - 0.5f), new Vector2(x + 0.5f, y - 0.5f)};

		if(unit.faction.alliance.emblemMaterial == null) {
            icons[NATION].GetComponent<Renderer>().sharedMaterial = unit.faction.plateMaterial;
        } else {
            icons[NATION].GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.emblemMaterial;
        }

		// While faded, the emblem gets a material instance carrying the current alpha.
		if(alpha != 1) {
            icons[NATION].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
		}

		// Negative steps show a construction counter: a clone of the strength icon, placed
		// slightly left of it, that is reused on later calls.
		if(unit.state.steps < 0) {
			if(constructCounter == null) {
                constructCounter = Instantiate(icons[STRENGTH].gameObject, new Vector3(icons[STRENGTH].position.x - 0.16f, icons[STRENGTH].position.y + 0.01f, icons[STRENGTH].position.z - 0.01f), icons[STRENGTH].rotation);
			}

			// This is the 6x6 digit grid with a cell size of 0.166. For integer steps of -8, x is
			// (8 % 6) * 0.166 = 0.332 and y is (-8 / 6) * 0.166 = -0.166, because C# division
			// truncates toward zero.
			x = ((-unit.state.steps) % 6) * 0.166f;
			y = ((unit.state.steps) / 6) * 0.166f;

			constructCounter.transform.GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
            constructCounter.transform.parent = gameObject.transform;
			constructCounter.transform.localScale = 0.8f * Vector3.one;
		} else {
			if(constructCounter != null) {
				Destroy(constructCounter);
			}
		}
	}

	public void UpdateStrength() {
		UpdateStrength(true);
	}

	public void UpdateStrength (bool andEfficiency)
	{
		// The strength is located in a 6x6 atlas. For an integer strength of 8, column 8 % 6 = 2
		// and row 8 / 6 = 1 give x 0.332 and y -0.166.
		float x = (unit.GetVisualStrength(App.game.actualGameState) % 6) * 0.166f;
		float y = -(unit.GetVisualStrength(App.game.actualGameState) / 6) * 0.166f;


		icons[STRENGTH].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
    
		// Passing false changes only the digit and leaves the efficiency tint as it is.
		if(andEfficiency) {
			UpdateEfficiency();
		}
	}

	/// <summary>
	/// Tints the strength digit in bands: white above 80, then yellow, light orange and dark orange
	/// for each step of 20 below that, and red at 20 or less.
	/// </summary>
	public void UpdateEfficiency() {
		// Efficiency
		if(unit.state.efficiency > 80) {
			// At full opacity and high efficiency, the shared material is restored and
			// strenghColor keeps its last value.
			if(alpha == 1) {
                icons[STRENGTH].GetComponent<Renderer>().sharedMaterial = App.map.plateStrengthMaterial;
				return;
			} else {
				strenghColor = new Color(1, 1, 1, alpha);
			}
		} else if(unit.state.efficiency > 60) {
			strenghColor = new Color(1.0f, 0.949f, 0.368f, alpha);
		} else if(unit.state.efficiency > 40) {
			strenghColor = new Color(1.0f, 0.768f, 0.368f, alpha);
		} else if(unit.state.efficiency > 20) {
			strenghColor = new Color(0.917f, 0.454f, 0.113f, alpha);
		} else {
			strenghColor = new Color(0.909f, 0.219f, 0.082f, alpha);
		}

        icons[STRENGTH].GetComponent<Renderer>().material.color = strenghColor;
	}


	/// <summary>
	/// Has two modes, chosen by DisplayFuel. Units that use fuel show a fuel digit only when allied
	/// with the player's alliance or in developer mode. All other units show a supply-level icon
	/// from a 2x2 atlas.
	/// </summary>
	public void UpdateSupply ()
	{
		
		supplyIndex = 0;

		if(DisplayFuel()) {

			if(unit.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance) ||  App.developer) {
                icons[SUPPLY].GetComponent<Renderer>().enabled = true;

				supplyIndex = 1;
				icons[SUPPLY].transform.localScale = Vector3.one * 0.8f;

				// The cell at 0.830 is column 5, row 5, which is the last cell of the 6x6 grid.
				// DisplaySupplyCost and DisplayAI use the same cell.
				if(unit.state.unitType.limitlessFuel) {
					float x = 0.830f;
					float y = -0.830f;

					
					icons[SUPPLY].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};

					
				} else {

					float x = (unit.state.fuel % 6) * 0.166f;
					float y = -(unit.state.fuel / 6) * 0.166f;
					
					icons[SUPPLY].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};


					// Off-map air supply always tints the digit green, whatever the supply value.
					if(unit.faction.alliance.offMapAirSupply != 0) {
						supplyColor = new Color(0.443f, 0.682f, 0.221f, alpha);
                        icons[SUPPLY].GetComponent<Renderer>().material.color = supplyColor;
					} else if(unit.state.supply >= 90 && alpha == 1) {
                        icons[SUPPLY].GetComponent<Renderer>().sharedMaterial = App.map.plateStrengthMaterial;

					} else {
						if(unit.state.supply >= 90) {
							supplyColor = new Color(1, 1, 1, alpha);
						} else if(unit.state.supply >= 60) {
							supplyColor = new Color(1.0f, 0.949f, 0.368f, alpha);
						} else if(unit.state.supply >= 30) {
							supplyColor = new Color(1.0f, 0.768f, 0.368f, alpha);
						} else {
							supplyColor = new Color(0.909f, 0.219f, 0.082f, alpha);
						}

                        icons[SUPPLY].GetComponent<Renderer>().material.color = supplyColor;
					}
				}
			}
		} else {
            icons[SUPPLY].GetComponent<Renderer>().enabled = true;

			// Supply 0 gives index 3, below 30 gives 2, below 70 gives 1 and below 100 gives 0. At
			// 100 or more the icon is hidden.
			if (unit.state.supply == 0) {
				supplyIndex = 3;
			} else
			
			if (unit.state.supply < 30) {
				supplyIndex = 2;
			} else if (unit.state.supply < 70) {
				supplyIndex = 1;
			} else if (unit.state.supply < 100)	{
				supplyIndex = 0;
			} else {
                icons[SUPPLY].GetComponent<Renderer>().enabled = false;
			}
			
			// Index 3 maps to x 0.5 and y 0.5, because 3 / 2 is 1 in integer division.
			float x = ((supplyIndex % 2) * 0.5f);
			float y = ((supplyIndex / 2) * 0.5f);
			
            icons[SUPPLY].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.5f, y), new Vector2(x, y - 0.5f), new Vector2(x + 0.5f, y - 0.5f)};
            
			// The supply material is only swapped in at full opacity, so a faded instance keeps
			// its alpha.
			if(alpha == 1 && unit.state.supply < 100) {
                icons[SUPPLY].GetComponent<Renderer>().sharedMaterial = App.map.plateSupplyMaterial;
            }
        }
        // This runs last so that UpdatePlate sees the supply renderer's enabled state that was
        // just set.
        UpdatePlate();
    }

	/// <summary>
	/// Fuel is shown for naval units and for any unit whose maximum fuel is not 0.
	/// SetSupplyIconMaterial repeats this test inline.
	/// </summary>
	bool DisplayFuel() {
		if(unit.state.unitType.category.id == (int)App.categories.naval) {
			return true;
		}
		if(GameSupply.GetMaxFuel(unit, App.game.actualGameState) != 0) {
			return true;
		}
		return false;
	}

	public void UpdateCommander () {
		if(unit.state.commander != null) {
			// The emblem is spawned at the plate's position, with the nation icon's rotation.
			icons[COMMANDER] = ((GameObject)Instantiate(GeneralUI.gameUI.commanderEmblem, transform.position, icons[NATION].rotation)).transform;
			
			// Core units use a different rectangle of the emblem texture.
			if(unit.core != -1) {
				icons[COMMANDER].GetComponent<MeshFilter>().mesh.uv = new Vector2[] {new Vector2(0.625f, 0.467f), new Vector2(0.989f, 0.467f), new Vector2(0.625f, 0.103f), new Vector2(0.989f, 0.103f)};
			}
			
			icons[COMMANDER].parent = transform;
			icons[COMMANDER].localScale = icons[NATION].localScale;
            icons[COMMANDER].GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.unitPlate;
		} else {
			if(icons[COMMANDER] != null) {
				Destroy(icons[COMMANDER].gameObject);
				icons[COMMANDER] = null;
			}
		}

		// Refreshes the supply icon, which also shifts the plate UVs again through UpdatePlate.
		SetSupplyIconMaterial();
		UpdateSupply();
	}

	/// <summary>
	/// Zero stars hides the icon. Otherwise the UV strip moves by 0.05078125 for every two stars,
	/// using integer division, so 2 and 3 stars both shift by one step.
	/// </summary>
	public void UpdateExperience() {
		int exp = GameExperience.GetExperienceStars(unit, App.game.actualGameState);
		
		if(exp == 0) {
            icons[EXPERIENCE].GetComponent<Renderer>().enabled = false;
		} else {
            icons[EXPERIENCE].GetComponent<Renderer>().enabled = true;
			
			Vector2[] uv = new Vector2[4];
			
			float h2 = 0.05078125f * (exp / 2);
			uv[2] = new Vector2(0.4921875f + h2, 0);     // C
			uv[1] = new Vector2(0.4921875f + h2, 0.0234375f);  // A
			uv[0] = new Vector2(0.74609375f + h2, 0);    // D
			uv[3] = new Vector2(0.74609375f + h2, 0.0234375f); // B
			
            icons[EXPERIENCE].GetComponent<MeshFilter>().mesh.uv = uv;
		}
	}

    /// <summary>
    /// Turns the quad so that its forward axis points along the camera's down direction.
    /// </summary>
    public void FaceCamera() {
        transform.LookAt(transform.position + (Camera.main.transform.rotation * Vector3.down));
    }

    public void PrepareFade(int direction) {
        PrepareFade(direction, 1.0f);
    }

    /// <summary>
    /// The direction's sign sets whether the plate fades in or out. Every icon is switched to an
    /// alpha shader at the current alpha, and the object is activated so that a hidden plate can
    /// fade back in.
    /// </summary>
    public void PrepareFade(int direction, float speed) {
        fade = direction;
        fadeSpeed = speed;

        GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
        GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);

        icons[NATION].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
        icons[STRENGTH].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
        icons[SUPPLY].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
        icons[EXPERIENCE].GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
        
        icons[NATION].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
        icons[STRENGTH].GetComponent<Renderer>().material.color = new Color(strenghColor.r, strenghColor.g, strenghColor.b, alpha);
        icons[SUPPLY].GetComponent<Renderer>().material.color = new Color(supplyColor.r, supplyColor.g, supplyColor.b, alpha);
        icons[EXPERIENCE].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);

		if(icons[COMMANDER] != null) {
            icons[COMMANDER].GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
			icons[COMMANDER].GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);
		}

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Meant to be called every frame while fade is not 0. At speed 1, fading out from alpha 1
    /// takes about one second; reaching 0 deactivates the object.
    /// </summary>
    public void Fade() {
        alpha += fade * fadeSpeed * Time.deltaTime;

        if (alpha >= 1.0f) {
            SetAlpha(1.0f);

            fade = 0;
        } else if (alpha <= 0.0f)
        {
            SetAlpha(0.0f);

            fade = 0;
            gameObject.SetActive(false);
        }
    
        else {
            
            GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);

            icons[NATION].GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);
            icons[STRENGTH].GetComponent<Renderer>().material.color = new Color(strenghColor.r, strenghColor.g, strenghColor.b, alpha);
            icons[SUPPLY].GetComponent<Renderer>().material.color = new Color(supplyColor.r, supplyColor.g, supplyColor.b, alpha);
            icons[EXPERIENCE].GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);

            if(icons[COMMANDER] != null) {
                icons[COMMANDER].GetComponent<Renderer>().material.color = new Color(1, 1, 1 , alpha);
            }
        }
    }

    /// <summary>
    /// At exactly 1, the shared materials are restored and efficiency and supply run again so that
    /// their tints rebuild. Any other value writes alpha-tinted instances; models change only the
    /// shader, while counters switch to the counter alpha material.
    /// </summary>
    public void SetAlpha(float a) {
        alpha = a;

        if (alpha == 1.0f) {

            fade = 0;
            gameObject.SetActive(true);

            if (type == (int)types.models) {
                GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.unitPlate;
            } else {
                GetComponent<Renderer>().sharedMaterial = App.map.counterPlateMaterial;
            }

            if(unit.faction.alliance.emblemMaterial == null) {
                icons[NATION].GetComponent<Renderer>().sharedMaterial = unit.faction.plateMaterial;
            } else {
                icons[NATION].GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.emblemMaterial;
            }

            icons[EXPERIENCE].GetComponent<Renderer>().sharedMaterial = unit.faction.alliance.unitPlate;

            UpdateEfficiency();
            UpdateSupply();

            if (icons[COMMANDER] != null)
            {
                // The commander emblem takes the backing plate's material.
                icons[COMMANDER].GetComponent<Renderer>().material = GetComponent<Renderer>().sharedMaterial;
            }

        }
        else {

            if (alpha == 0.0f) {
                fade = 0;
            }

            if (type == (int)types.models)
            {
                GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
            }
            else
            {
                GetComponent<Renderer>().material = App.map.counterPlateAlphaMaterial;
            }

            GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);

            icons[NATION].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
            icons[STRENGTH].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
            icons[SUPPLY].GetComponent<Renderer>().material.shader = App.map.emblemsAlphaShader;
            icons[EXPERIENCE].GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;

            icons[NATION].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
            icons[STRENGTH].GetComponent<Renderer>().material.color = new Color(strenghColor.r, strenghColor.g, strenghColor.b, alpha);
            icons[SUPPLY].GetComponent<Renderer>().material.color = new Color(supplyColor.r, supplyColor.g, supplyColor.b, alpha);
            icons[EXPERIENCE].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);

            if (icons[COMMANDER] != null)
            {
                icons[COMMANDER].GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
                icons[COMMANDER].GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
            }
        }
    }

    /// <summary>
    /// Units that use fuel get the strength-digit material if they are allied or in developer mode,
    /// and are hidden otherwise. All other units get the supply material.
    /// </summary>
    void SetSupplyIconMaterial() {
        if(unit.state.unitType.category.id == (int)App.categories.naval || GameSupply.GetMaxFuel(unit, App.game.actualGameState) != 0) {

            if(unit.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance) || App.developer) {
                icons[SUPPLY].GetComponent<Renderer>().sharedMaterial = App.map.plateStrengthMaterial;
            } else {
                icons[SUPPLY].GetComponent<Renderer>().enabled = false;
            }
        } else {
            icons[SUPPLY].GetComponent<Renderer>().sharedMaterial = App.map.plateSupplyMaterial;
        }
        

    }

    /// <summary>
    /// Switches to a supply view: the nation icon shows the unit category and the strength icon
    /// shows the command cost.
    /// </summary>
    public void DisplaySupply() {
        DisplayCategory();
        DisplaySupplyCost();
	}

	public void DisplayCategory() {

		float x = 0;
		float y = 0;

        UnitType displayType = unit.state.unitType;
        // Units in naval transport show the category of their original type.
        if (displayType.transportNaval) displayType = unit.state.originalType;

        // Air units use the right column and naval units the upper row; all other categories stay
        // at cell (0, 0).
        if (displayType.category.id == (int)App.categories.air) { x = 0.5f; }
        if (displayType.category.id == (int)App.categories.naval) { y = 0.5f; }

        icons[NATION].GetComponent<Renderer>().material.mainTexture = GeneralUI.supplyCategoryIcons;
		icons[NATION].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.5f, y), new Vector2(x, y - 0.5f), new Vector2(x + 0.5f, y - 0.5f)};
	
	}

	/// <summary>
	/// Marks noSupply types with the last cell; otherwise the command cost is placed in the 6x6
	/// digit grid. The tint uses the visual style's alpha, not the alpha field.
	/// </summary>
	public void DisplaySupplyCost() {
		
		if(unit.state.unitType.noSupply) {
			float x = 0.830f;
			float y = -0.830f;
			
			icons[STRENGTH].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
			
		} else {
			
			float x = (unit.GetCommandCost(App.game.actualGameState) % 6) * 0.166f;
			float y = -(unit.GetCommandCost(App.game.actualGameState) / 6) * 0.166f;
			
            icons[STRENGTH].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
		
		}
		
        icons[STRENGTH].GetComponent<Renderer>().material.color = new Color(1, 1, 1, unit.visuals.visualStyle.alpha);
		
	}

	/// <summary>
	/// Shows the unit's team on the strength digit, with id 0 shown as cell 1. A unit with no team
	/// shows the last cell.
	/// </summary>
	public void DisplayAI () {

		if(unit.state.team == null) {
			float x = 0.83f;
			float y = -0.83f;
			
            icons[STRENGTH].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
			
		} else {
			
			float x = ((unit.state.team.id + 1) % 6) * 0.166f;
			float y = -((unit.state.team.id + 1) / 6) * 0.166f;
			
            icons[STRENGTH].GetComponent<MeshFilter>().mesh.uv = new Vector2[]{new Vector2(x, y), new Vector2(x + 0.166f, y), new Vector2(x, y - 0.166f), new Vector2(x + 0.166f, y - 0.166f)};
		
		}
		
        icons[STRENGTH].GetComponent<Renderer>().material.color = new Color(1, 1, 1, unit.visuals.visualStyle.alpha);
		
	}
}
