/// <summary>sound numbers handed to PlaySoundHandler (UI_004 death voice, UI_054 HP down)</summary>
public class ResourcesManager
{
	public enum SOUND_INDEX { UI_004 = 4, UI_054 = 54 }
}
