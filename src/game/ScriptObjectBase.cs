using main;

namespace game
{
	/// <summary>
	/// Base of the objects that run a command script on the map.
	/// </summary>
	public abstract class ScriptObjectBase
	{
		public static AppData apdat_;

		public ScriptObjectBase()
		{
			apdat_ = AppData.GetInstance();
		}
	}
}
