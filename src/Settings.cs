using UnityEngine;

/// <summary>
/// Each preset overwrites the same global render settings, so switching presets leaves nothing from
/// the previous one.
/// </summary>
public class Settings
{
		public static string[] Cars = new string[]{"Cars/Car_1", "Cars/Car_1"};

		public static void RenderSettingsNormal ()
		{
				//настройка туманности FogDensity - параметры неба или фона
				RenderSettings.fogColor = new Color32 (132, 199, 232, 255);
				RenderSettings.fogMode = FogMode.ExponentialSquared;
				RenderSettings.fogDensity = 0.05f;
				// Start and end distances only affect linear fog. ExponentialSquared fog uses
				// density alone.
				RenderSettings.fogStartDistance = 0f;
				RenderSettings.fogEndDistance = 0f;
				
				
				RenderSettings.ambientLight = new Color32 (51, 51, 51, 255);
				
				//настройки эффектов и скорость угасания
				RenderSettings.haloStrength = 0.5f;
				RenderSettings.flareStrength = 1;
				RenderSettings.flareFadeSpeed = 3;
		}

		public static void RenderSettingsBarn ()
		{
				//настройка туманности FogDensity - параметры неба или фона
				RenderSettings.fogColor = new Color32 (202, 155, 95, 255);
				RenderSettings.fogMode = FogMode.ExponentialSquared;
				RenderSettings.fogDensity = 0.25f;
				RenderSettings.fogStartDistance = 20.52f;
				RenderSettings.fogEndDistance = 300f;
		
		
				RenderSettings.ambientLight = new Color32 (0, 0, 0, 255);
		
				//настройки эффектов и скорость угасания
				RenderSettings.haloStrength = 0.5f;
				RenderSettings.flareStrength = 1;
				RenderSettings.flareFadeSpeed = 3;
		}
	
	

}
