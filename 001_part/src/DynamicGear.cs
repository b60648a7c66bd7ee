/*
 * Describes a piece of gear or one appearance option of it, built either from a parsed key/value
 * map or from a BinaryStream, together with the Unity material it draws with. Each object creates
 * its material right away, tinted black over the shared black texture. Its texture callbacks later
 * receive downloaded textures, swap them in, and call updateShader, which picks a shader and
 * keywords from the quality setting and shaderType. updateShader then calls updateProperties to
 * set material values, and finally InventoryController.updateItem is told to refresh whatever uses
 * the item. Shader choice depends on the static GameSettingsController.qualitySetting and the
 * InventoryController shader references, so these must be set before any object is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class DynamicGear
{
		/// <summary>
		/// Item data. The map constructor fills only some of these fields, such as the indices,
		/// texture paths and shader values; the binary constructor fills the rest too.
		/// </summary>
		public string name;
		public string description;
		public int categoryIndex;
		public int itemIndex;
		public float price;
		public int honors;
		public string texturePath;
		public string textureBumpPath;
		public int textureShine;
		public int textureSpecular;
		public int shaderType;
		public string thumbnailPath;
		public bool rentable;
		public int version;
		public bool buyWithHonors;
		
		/// <summary>
		/// Excluded from serialization; each constructor rebuilds the array from its source data.
		/// </summary>
		[NonSerialized]
		public AppearanceOption[] options;
		
		public Material material;
		public Texture texture;
		public Texture bumpTexture;
		/// <summary>
		/// These delegates are handed out so a texture loader can deliver results; they take the id
		/// to refresh and the loaded texture.
		/// </summary>
		public TextureCallback setTextureCallback;
		public TextureCallback setTextureBumpCallback;
	
		/// <summary>
		/// Reads values by key, so any missing key throws KeyNotFoundException, and Convert.ToInt32
		/// accepts any numeric type the parser produced.
		/// </summary>
		public DynamicGear(Dictionary<string, object> data)
		{
				setTextureCallback = setTexture;
				setTextureBumpCallback = setTextureBump;
		
				if(GameSettingsController.qualitySetting == 0 || InventoryController.standardShader == null)
						if(shaderType == 2)
								material = new Material(InventoryController.cutoutDiffuse);
						else
								material = new Material(InventoryController.diffuse);
				else
						material = new Material(InventoryController.standardShader);
				// Black colour over the shared black texture is shown until a real texture
				// arrives; updateProperties later replaces the colour.
				material.color = Color.black;
				material.mainTexture = InventoryController.theInstance.blackTexture;
		
				categoryIndex = Convert.ToInt32(data["categoryIndex"]);
				itemIndex = Convert.ToInt32(data["itemIndex"]);
				texturePath = (string)data["texturePath"];
				textureBumpPath = (string)data["textureBumpPath"];
				textureShine = Convert.ToInt32(data["textureShine"]);
				textureSpecular = Convert.ToInt32(data["textureSpecular"]);
				shaderType = Convert.ToInt32(data["shaderType"]);
		
				// A missing "options" key throws, but an "options" value that is not a list leaves
				// options null; hasTexture allows for that null.
				var jsonOptions = data["options"] as List<object>;
				if(jsonOptions != null)
				{
						options = new AppearanceOption[jsonOptions.Count];
						Dictionary<string, object> jsonOption = null;
						AppearanceOption option = null;
						int id = 0;
						for(int i = 0; i < jsonOptions.Count; i++)
						{
								// An entry that is not a dictionary becomes null here, so the next
								// line throws on it.
								jsonOption = jsonOptions[i] as Dictionary<string, object>;
								id = Convert.ToInt32(jsonOption["id"]);
								option = new AppearanceOption(id);
								option.texturePath = (string)jsonOption["texturePath"];
								option.textureBumpPath = (string)jsonOption["textureBumpPath"];
								option.textureShine = Convert.ToInt32(jsonOption["textureShine"]);
								option.textureSpecular = Convert.ToInt32(jsonOption["textureSpecular"]);
								option.shaderType = Convert.ToInt32(jsonOption["shaderType"]);
								options[i] = option;
						}
				}
		}
	
		/// <summary>
		/// Reads a versioned record, so the byte order here must match the writer exactly.
		/// </summary>
		public DynamicGear(BinaryStream b)
		{
				setTextureCallback = setTexture;
				setTextureBumpCallback = setTextureBump;
				material = new Material(InventoryController.standardShader);
				material.color = Color.black;
		
				int j = 0;
				int optionPropertyCount = 0;
				// Number of field blocks present. Block 0 is the core data, 1 adds thumbnail and
				// rentable, 2 adds version, and 3 adds buyWithHonors. For example, packts = 2
				// reads blocks 0 and 1, leaving version at 0 and buyWithHonors false. Indices of 4
				// or more read nothing.
				int packts = b.ReadByte();
				for(int i = 0; i < packts; i++)
				{
						if(i == 0)
						{
								categoryIndex = b.ReadByte();
								itemIndex = b.ReadByte();
								name = b.ReadString();
								description = b.ReadString();
								price = b.ReadFloat();
								honors = b.ReadInt32();
								texturePath = b.ReadString();
								textureBumpPath = b.ReadString();
								textureShine = b.ReadByte();
								textureSpecular = b.ReadByte();
								shaderType = b.ReadByte();
						}
						else if(i == 1)
						{
								thumbnailPath = b.ReadString();
								rentable = b.ReadBoolean();
						}
						else if(i == 2)
								version = b.ReadByte();
						else if(i == 3)
								buyWithHonors = b.ReadBoolean();
				}
		
				// Read once and shared by every option record that follows.
				optionPropertyCount = b.ReadByte();
				AppearanceOption option = null;
				int id = 0;
				List<AppearanceOption> tempOptions = new List<AppearanceOption>();
				// Each option is preceded by a true flag, and a false flag ends the list. A stream
				// of just "false" gives an empty options array, not null.
				while(b.ReadBoolean())
				{
						for(j = 0; j < optionPropertyCount; j++)
						{
								// Only property index 0 reads data, so with optionPropertyCount =
								// 1 each option takes one id, two strings and three bytes.
								if(j == 0)
								{
										id = b.ReadInt32();
										option = new AppearanceOption(id);
										option.texturePath = b.ReadString();
										option.textureBumpPath = b.ReadString();
										option.textureShine = b.ReadByte();
										option.textureSpecular = b.ReadByte();
										option.shaderType = b.ReadByte();
										tempOptions.Add(option);
								}
						}
				}
				options = tempOptions.ToArray();
		}

		/// <summary>
		/// Counts a texture as having alpha only if its format is one of the formats listed below.
		/// A null texture, for example a main texture that is not a Texture2D, returns false.
		/// </summary>
		bool hasAlpha(Texture2D texture)
		{
				bool b = false;
				if(texture == null) return b;
				b = (texture.format == TextureFormat.Alpha8);
				if(!b)
				{
					b = (texture.format == TextureFormat.ARGB4444);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ARGB32);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.DXT5);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.PVRTC_RGBA2);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.PVRTC_RGBA4);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ATC_RGBA8);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ETC2_RGBA8);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ETC_RGBA8_3DS);
				}
				return b;
		}
		
		/// <summary>
		/// Tells whether a texture is in use by this gear, either as its own main or bump texture
		/// or as one held by any option. Null option slots are skipped.
		/// </summary>
		public virtual bool hasTexture(Texture tex)
		{
				if(tex == texture || bumpTexture == tex) return(true);
				if(options == null) return(false);
				for(int i=0; i<options.Length; i++)
						if(options[i] != null)
								if(options[i].texture == tex || options[i].bumpTexture == tex)
										return(true);
				return(false);
		}
		
		public virtual void updateShader()
		{
				if(!material) return;
			
				// The fallback path runs when quality is 0 or no standard shader is loaded. Shader
				// type 2 gets the cutout shader and all others get plain diffuse. Shaders are
				// reassigned only when they differ from the current one.
				if(GameSettingsController.qualitySetting == 0 || InventoryController.standardShader == null)
				{
						if(shaderType == 2)
						{
								if(material.shader != InventoryController.cutoutDiffuse)
										material.shader = InventoryController.cutoutDiffuse;
						}
						else
						{
								if(material.shader != InventoryController.diffuse)
										material.shader = InventoryController.diffuse;
						}
				}
				else
				{
						if(material.shader != InventoryController.standardShader)
								material.shader = InventoryController.standardShader;
					
						// On the standard shader, an alpha-bearing main texture takes priority and
						// drives specular gloss from the map. Otherwise, shaderType 0 uses the
						// metallic gloss map and any other type uses neither.
						if(hasAlpha(texture as Texture2D))
						{
								material.EnableKeyword("_SPECGLOSSMAP");
								material.DisableKeyword("_METALLICGLOSSMAP");
						}
						else if(shaderType == 0)
						{
								material.DisableKeyword("_SPECGLOSSMAP");
								material.EnableKeyword("_METALLICGLOSSMAP");
						}
						else
						{
								material.DisableKeyword("_SPECGLOSSMAP");
								material.DisableKeyword("_METALLICGLOSSMAP");
						}
				}
		
				updateProperties();
		}
	
		public virtual void updateProperties()
		{
				if(!material) return;
			
				// Byte values map to the range 0 to 1; for example, textureSpecular 128 gives
				// about 0.502.
				float v = textureSpecular / 255f;
				// Metallic path: textureSpecular becomes _Metallic and textureShine becomes
				// _Glossiness, so a shine of 255 gives full gloss.
				if(shaderType == 0 && GameSettingsController.qualitySetting != 0 && InventoryController.standardShader != null)
				{
						material.SetFloat("_Metallic", v);
						v = textureShine / 255f;
						material.SetFloat("_Glossiness", v);
						material.color = Color.white;
				}
				else
				{
						if(shaderType == 2)
						{
								material.SetFloat("_Mode", 1f);
								material.SetFloat("_Cutoff", .97f);
						}
			
						if(shaderType == 0) material.color = Color.white;
						else				material.color = new Color(v, v, v, 1f);
						material.SetFloat("_Glossiness", 0);
						material.SetColor("_SpecColor", Color.black);
				}
			
				if(GameSettingsController.qualitySetting != 0 && InventoryController.standardShader != null)
				{
						if(shaderType == 2) material.EnableKeyword("_ALPHATEST_ON");
						else				material.DisableKeyword("_ALPHATEST_ON");
				
						// This tests whether the shader declares _BumpMap, not whether a bump
						// texture has been set.
						if(material.HasProperty("_BumpMap")) 	material.EnableKeyword("_NORMALMAP");
						else									material.DisableKeyword("_NORMALMAP");
				}
		}
		
		public virtual void updatePlayers(int id)
		{
				InventoryController.theInstance.updateItem(id);
		}
		
		/// <summary>
		/// Ignores null textures, textures of 10 pixels or fewer in either dimension, and the
		/// texture already in use. So an 11x11 texture is accepted but a 10x64 one is not. Applying
		/// the same texture twice does not trigger a second refresh.
		/// </summary>
		void setTexture(int id, Texture downloadedTexture)
		{
				if(downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10 && texture != downloadedTexture)
				{
						texture = downloadedTexture;
						material.mainTexture = downloadedTexture;
						if(hasAlpha(texture as Texture2D))
								material.SetTexture("_SpecGlossMap", downloadedTexture);
						updateShader();
						// Runs after the material is updated, so refreshed items pick up the new
						// look.
						updatePlayers(id);
				}
		}
		
		/// <summary>
		/// Uses the same size and duplicate checks as setTexture, but writes the normal map slot.
		/// </summary>
		void setTextureBump(int id, Texture downloadedTexture)
		{
				if(downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10 && bumpTexture != downloadedTexture)
				{
						bumpTexture = downloadedTexture;
						material.SetTexture("_BumpMap", downloadedTexture);
						updateShader();
						updatePlayers(id);
				}
		}
}

/// <summary>
/// Works like DynamicGear for one appearance variant of an item, with its own material, textures
/// and callbacks. It is filled by DynamicGear's constructors after being created with its item id.
/// </summary>
[System.Serializable]
public class AppearanceOption
{
		public int itemID;
		public string texturePath;
		public string textureBumpPath;
		public int textureShine;
		public int textureSpecular;
		public int shaderType;
		public Material material;
		public Texture texture;
		public Texture bumpTexture;
		
		public TextureCallback setTextureCallback;
		public TextureCallback setTextureBumpCallback;
		
		/// <summary>
		/// The material is created from the quality setting before any texture data is assigned,
		/// and stays black until a texture arrives.
		/// </summary>
		public AppearanceOption(int id)
		{
				setTextureCallback = setTexture;
				setTextureBumpCallback = setTextureBump;
				itemID = id;
		
				if(GameSettingsController.qualitySetting == 0 || InventoryController.standardShader == null)
						if(shaderType == 2)
								material = new Material(InventoryController.cutoutDiffuse);
						else
								material = new Material(InventoryController.diffuse);
				else
						material = new Material(InventoryController.standardShader);
				material.color = Color.black;
				material.mainTexture = InventoryController.theInstance.blackTexture;
		}

		/// <summary>
		/// Uses the same alpha-format test as DynamicGear; a null or non-Texture2D texture counts
		/// as having no alpha.
		/// </summary>
		bool hasAlpha(Texture2D texture)
		{
				bool b = false;
				if(texture == null) return b;
				b = (texture.format == TextureFormat.Alpha8);
				if(!b)
				{
					b = (texture.format == TextureFormat.ARGB4444);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ARGB32);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.DXT5);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.PVRTC_RGBA2);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.PVRTC_RGBA4);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ATC_RGBA8);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ETC2_RGBA8);
				}
				if(!b)
				{
					b = (texture.format == TextureFormat.ETC_RGBA8_3DS);
				}
				return b;
		}
		
		/// <summary>
		/// Uses the same shader and keyword choice as DynamicGear.updateShader, based on this
		/// option's own shaderType and texture.
		/// </summary>
		public virtual void updateShader()
		{
				if(!material) return;
			
				if(GameSettingsController.qualitySetting == 0 || InventoryController.standardShader == null)
				{
						if(shaderType == 2)
						{
								if(material.shader != InventoryController.cutoutDiffuse)
										material.shader = InventoryController.cutoutDiffuse;
						}
						else
						{
								if(material.shader != InventoryController.diffuse)
										material.shader = InventoryController.diffuse;
						}
				}
				else
				{
						if(material.shader != InventoryController.standardShader)
								material.shader = InventoryController.standardShader;
					
						if(hasAlpha(texture as Texture2D))
						{
								material.EnableKeyword("_SPECGLOSSMAP");
								material.DisableKeyword("_METALLICGLOSSMAP");
						}
						else if(shaderType == 0)
						{
								material.DisableKeyword("_SPECGLOSSMAP");
								material.EnableKeyword("_METALLICGLOSSMAP");
						}
						else
						{
								material.DisableKeyword("_SPECGLOSSMAP");
								material.DisableKeyword("_METALLICGLOSSMAP");
						}
				}
		
				updateProperties();
		}
	
		public virtual void updateProperties()
		{
				if(!material) return;
			
				// Example: textureSpecular 255 gives v = 1, so on the fallback path a non-zero
				// shaderType draws pure white.
				float v = textureSpecular / 255f;
				if(shaderType == 0 && GameSettingsController.qualitySetting != 0 && InventoryController.standardShader != null)
				{
						material.SetFloat("_Metallic", v);
						v = textureShine / 255f;
						material.SetFloat("_Glossiness", v);
						material.color = Color.white;
				}
				else
				{
						if(shaderType == 2)
						{
								material.SetFloat("_Mode", 1f);
								material.SetFloat("_Cutoff", .97f);
						}
			
						if(shaderType == 0) material.color = Color.white;
						else				material.color = new Color(v, v, v, 1f);
						material.SetFloat("_Glossiness", 0);
						material.SetColor("_SpecColor", Color.black);
				}
			
				if(GameSettingsController.qualitySetting != 0 && InventoryController.standardShader != null)
				{
						if(shaderType == 2) material.EnableKeyword("_ALPHATEST_ON");
						else				material.DisableKeyword("_ALPHATEST_ON");
				
						if(material.HasProperty("_BumpMap")) 	material.EnableKeyword("_NORMALMAP");
						else									material.DisableKeyword("_NORMALMAP");
				}
		}
		
		public virtual void updatePlayers(int id)
		{
				InventoryController.theInstance.updateItem(id);
		}
		
		/// <summary>
		/// Uses the same acceptance rules as DynamicGear.setTexture: the texture must not be null,
		/// must be larger than 10 pixels on each side, and must differ from the current one.
		/// </summary>
		void setTexture(int id, Texture downloadedTexture)
		{
				if(downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10 && texture != downloadedTexture)
				{
						texture = downloadedTexture;
						material.mainTexture = downloadedTexture;
						if(hasAlpha(texture as Texture2D))
								material.SetTexture("_SpecGlossMap", downloadedTexture);
						updateShader();
						updatePlayers(id);
				}
		}
		
		/// <summary>
		/// Changes only the bump slot, then rebuilds the shader and refreshes the item with the id
		/// supplied by the loader.
		/// </summary>
		void setTextureBump(int id, Texture downloadedTexture)
		{
				if(downloadedTexture && downloadedTexture.width > 10 && downloadedTexture.height > 10 && bumpTexture != downloadedTexture)
				{
						bumpTexture = downloadedTexture;
						material.SetTexture("_BumpMap", downloadedTexture);
						updateShader();
						updatePlayers(id);
				}
		}
}

/// <summary>
/// Per-country (or per-provider) coin price list.
/// </summary>
[System.Serializable]
public class PriceGroup
{
		public string name;
		/// <summary>
		/// Each group holds its own list of prices, kept alongside the currency and country codes
		/// it applies to.
		/// </summary>
		public PriceItem[] prices;
		public string currencyCode;
		public string countryCode;
}
