using System;
using UnityEngine;

/// <summary>
/// The specification to which a <see cref="Sprite"/> should be generated for a sheet.
/// </summary>
[Serializable]
public class StaffConfig {
	public int NOfLines = 5;
	public int NOfLinesAbove = 1;
	public int NOfLinesBelow = 1;
	public int LineHeightInPixels = 2;
	public int SpaceHeightInPixels = 20;
	public int SpacePadHeightInPixels = 20;
	public Color LineColor = new Color32(75, 75, 75, 255);
	public Color SpaceColor = new Color32(0, 0, 0, 0);
	public Color SpacePadColor = new Color32(0, 0, 0, 0);
	public Color SecondaryLineColor = new Color32(75, 75, 75, 30);
	
	
	
	//These values are calculated by UpdateSizes.
	public float PixelHeightInWorld { get; private set; }
	public float TopNoteSpotY { get; private set;}
	public float BottomNoteSpotY { get; private set; }
	/// <summary>
	/// Describes how high in the world space the spot of the lowest line of the highest note should be,
	/// to reduce complexity for spawning notes.
	/// </summary>
	public float NoteSpotHeightInWorld { get; private set; }
	/// <summary>
	/// Describes relative to the entire measure, where the 'floor' of all notes starts, including the secondary lines.
	/// </summary>
	public float BaseNoteY { get; private set; }
	/// <summary>
	/// The space in world size where the main (big) lines of the staff are located.
	/// </summary>
	public float HeightOfLinesSection { get; private set; }

	public int CalculateHeightInPixels() {
		// With the defaults this is 20 + 22 + 10 + 80 + 22 + 20 = 174 pixels. Generate must write
		// exactly this many rows.
		return SpacePadHeightInPixels
				+ NOfLinesAbove * (LineHeightInPixels + SpaceHeightInPixels)
				+ NOfLines * LineHeightInPixels
				+ (NOfLines - 1) * SpaceHeightInPixels
				+ NOfLinesBelow * (LineHeightInPixels + SpaceHeightInPixels)
				+ SpacePadHeightInPixels;
	}

	public void UpdateSizes(float staffHeight) {
	
		float top = staffHeight / 2f;
		float bottom = -staffHeight / 2f;
		int heightTexture = CalculateHeightInPixels();
	
		// World size of one texture row. This assumes the sprite is scaled so its full pixel
		// height equals staffHeight.
		PixelHeightInWorld = staffHeight / heightTexture;
	
		//The half line (spot) at the top of the music sheet.
		float halfSpaceDistance = PixelHeightInWorld * (SpacePadHeightInPixels + LineHeightInPixels / 2f);
		TopNoteSpotY = top - halfSpaceDistance;
		BottomNoteSpotY = bottom + halfSpaceDistance;
		
		
		// The step between a line and the next space is half a line plus a space. That is 11
		// pixels with the defaults.
		NoteSpotHeightInWorld = PixelHeightInWorld * (SpaceHeightInPixels + LineHeightInPixels) / 2f;
		// With one line below, this equals BottomNoteSpotY. Each further line below moves it up
		// two spots.
		BaseNoteY = BottomNoteSpotY + 2*(NOfLinesBelow - 1) * NoteSpotHeightInWorld;
		// Five lines and four spaces give 90 pixels with the defaults.
		HeightOfLinesSection = PixelHeightInWorld * (NOfLines * LineHeightInPixels + (NOfLines-1) * SpaceHeightInPixels);


	}
}

/// <summary>
/// Generates a staff <see cref="Sprite"/> or texture based on a <see cref="StaffConfig"/>.
/// </summary>
public class StaffTextureGenerator : MonoBehaviour {

	public static Sprite GenerateSprite(StaffConfig config) {
		var tex = Generate(config);
		int height = config.CalculateHeightInPixels();
		// A one-pixel-wide texture at one pixel per unit gives a sprite one unit wide and height
		// units tall, centred on its pivot.
		return Sprite.Create(tex, new Rect(0f, 0f, 1f, height), new Vector2(.5f, .5f), 1f);
	}

	public static Texture2D Generate(StaffConfig config) {
		// Rows are written from y = 0 upward, in the order the loops below run.
		var tex = new Texture2D(1, config.CalculateHeightInPixels(), TextureFormat.ARGB32, false);
		int i = 0;
		setPixelsFade(tex, ref i, config.SpacePadHeightInPixels, config.SpacePadColor, false);
		
		for (int j = 0; j < config.NOfLinesAbove; j++) {
			setPixels(tex, ref i, config.LineHeightInPixels, config.SecondaryLineColor);
			setPixels(tex, ref i, config.SpaceHeightInPixels, config.SpaceColor);
		}
		for (int j = 0; j < config.NOfLines - 1; j++) {
			setPixels(tex, ref i, config.LineHeightInPixels, config.LineColor);
			setPixels(tex, ref i, config.SpaceHeightInPixels, config.SpaceColor);
		}
		setPixels(tex, ref i, config.LineHeightInPixels, config.LineColor);
		for (int j = 0; j < config.NOfLinesBelow; j++) {
			setPixels(tex, ref i, config.SpaceHeightInPixels, config.SpaceColor);
			setPixels(tex, ref i, config.LineHeightInPixels, config.SecondaryLineColor);
		}

		setPixelsFade(tex, ref i, config.SpacePadHeightInPixels, config.SpacePadColor, true);
		tex.Apply();
		return tex; 
	}

	private static void setPixels(Texture2D tex, ref int i, int count, Color color) {
		int target = i + count;
		while (i < target) {
			tex.SetPixel(0, i, color);
			i++;
		}
	}

	private static void setPixelsFade(Texture2D tex, ref int i, int count, Color color, bool fadeOut) {
		float a;
		if (fadeOut) {
			// Fades from the colour's alpha down to zero at the last row. A count of zero writes
			// nothing.
			a = -color.a / count;
		} else { 
			a = color.a / count;
			// Fades up from zero. The first row already gets one step, and the last row reaches
			// the full alpha.
			color.a = 0f;
		}
		int target = i + count;
		while (i < target) {
			color.a += a;
			tex.SetPixel(0, i, color);
			i++;
		} 
		
	}
}
