using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Used for the parking letters that outline the parking slot
/// </summary>
public class ParticleWaypointVisualLetter : WaypointVisual
{	
	/// <summary>
	/// The renderers, which make up the visual element
	/// </summary>
	public Renderer[] renderers;
	/// <summary>
	/// The default color of the visual, if not explicitly defined this is the first color read from the materials of the renderers
	/// </summary>
	public Color defaultColor;
	/// <summary>
	/// Whether the color of the visual may be changed at runtime or not
	/// </summary>
	public bool allowColorChanges;
	
	private Dictionary<Material, Color> defaultColors;
	private Color color;
	private Bounds startingBounds;
	
	/// <summary>
	/// Unity's Awake message, stores the starting bounds, initializes materials
	/// </summary>
	protected virtual void Awake()
	{
		// Scale is reset before measuring so the stored bounds describe the unscaled object, which
		// Size then scales.
		transform.localScale = Vector3.one;
		startingBounds = ParkingGame.Util.CalculateObjectBounds(gameObject);
		
		InitMaterials();	
	}
	
	/// <summary>
	/// Reads and converts materials of all registered renderers to a dictionary
	/// </summary>
	protected void InitMaterials()
	{
		//tries to prevent material duplication
		Dictionary <Material, Material> sharedMaterialToMaterialInstance = new Dictionary<Material, Material>();
		
		// Keys are the per-renderer material instances, which are later looked up through
		// sharedMaterial, so every renderer must end up sharing one of these instances.
		defaultColors = new Dictionary<Material, Color>();
		
		for(int i = 0; i < renderers.Length; i++)
		{
			Material tmpMaterial;
			// Renderers that started with the same shared material are pointed at one instance, so
			// one instance is created per distinct material rather than per renderer.
			if(sharedMaterialToMaterialInstance.TryGetValue( renderers[i].sharedMaterial, out tmpMaterial ))
			{
				//shared material representation exists, apply
				renderers[i].sharedMaterial = tmpMaterial;
			}
			else
			{
				//create new instance, store
				tmpMaterial = renderers[i].material;
				sharedMaterialToMaterialInstance[ renderers[i].sharedMaterial ] = tmpMaterial;
				
				// Only the first renderer of each shared material records a default color; the
				// rest reuse that instance and its entry.
				defaultColors[ tmpMaterial ] = tmpMaterial.GetColor( materialColorPorperty );
			}
		}
		
		// An unset default color means all-zero; only then is it taken from the first recorded
		// material. Color is seeded with the default either way.
		if(defaultColor == default(Color) && defaultColors.Count > 0)
		{
			defaultColor = defaultColors.Values.First();
		}
		color = defaultColor;
	}
	/// <summary>
	/// Gets or sets the "Size" attribute (inherited abstract member)
	/// </summary>
	public override Vector3 Size
	{
		get{
			return Vector3.Scale( startingBounds.size, transform.localScale );
		}
		
		set
		{
			// just a parking slot sizing function
			transform.localScale = new Vector3( ( 1f*0.33333333f) * value.x / startingBounds.size.x,
														 (0.2f) * (value.y / startingBounds.size.y),
														 (value.z / startingBounds.size.z));
		}
	}
	/// <summary>
	/// Gets or sets the "Position" property (inherited abstract member)
	/// </summary>
	public override Vector3 Position
	{
		get{return transform.position;}
		set{transform.position = value;}
	}
	
	private float visibility = 1f;
	protected string materialColorPorperty = "_Color";
	
	/// <summary>
	/// Gets or sets the "Visibility" property (inherited abstract member)
	/// </summary>
	public override float Visibility
	{
		get{return visibility;}
		set
		{
			// The stored value is clamped, but the unclamped value is passed on, so alpha can go
			// outside 0..1 for inputs beyond that range.
			visibility = Mathf.Clamp01(value);
			SetParticleVisibility(value);
		}
	}
	
	/// <summary>
	/// Gets or sets the "Color" property (inherited abstract member)
	/// </summary>
	public override Color Color
	{
		get{return color;}
		set
		{
			color = value;
			SetParticleColor(color);
		}
	}
	/// <summary>
	/// Gets the "Default color" property (inherited abstract member)
	/// </summary>
	public override Color DefaultColor{get{return defaultColor;}}
	
	/// <summary>
	/// Gets or sets the "Enabled" property (inherited abstract member)
	/// </summary>
	public override bool Enabled
	{
		get{return gameObject.activeInHierarchy;}
		set{gameObject.SetActive(value);}
	}
	
	/// <summary>
	/// Sets the particle visibility percentage
	/// </summary>
	/// <param name='visibility'>
	/// Visibility percentage from 0 to 1
	/// </param>
	private void SetParticleVisibility(float visibility)
	{
		for(int i = 0; i < renderers.Length; i++)
		{
			Color originalColor = defaultColors[renderers[i].sharedMaterial];
			
			// Alpha is scaled from the stored default, not the current color, so repeated calls do
			// not compound; this also drops any color set through Color.
			originalColor.a *= visibility;
			
			renderers[i].sharedMaterial.SetColor(materialColorPorperty, originalColor);
		}
	}
	
	/// <summary>
	/// Sets the particle color
	/// </summary>
	/// <param name='col'>
	/// The color
	/// </param>
	private void SetParticleColor(Color col)
	{
		if(allowColorChanges)
		{
			for(int i = 0; i < renderers.Length; i++)
			{
				Color newColor = col;
				// Alpha follows the material's default alpha times visibility, so a color change
				// keeps the current fade.
				newColor.a = defaultColors[renderers[i].sharedMaterial].a * visibility;
				renderers[i].sharedMaterial.SetColor(materialColorPorperty, newColor);
			}
		}
	}
}
