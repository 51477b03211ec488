using java.io;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A queued run of an event's move script (data.EventData.ExeEvent): where it stands, how long
	/// it waits, and who it is about.
	/// </summary>
	public class DelayEvent
	{
		public int eventID_;
		public int charType_ = data.Talk.CHAR_NONE;
		public int charIndex_;
		public string repParam_ = string.Empty;
		public int delayFrame_;
		/// <summary>
		/// 1 once every step has run.
		/// </summary>
		public int active_;
		/// <summary>
		/// The next step of the move script.
		/// </summary>
		public int exeLine_;

		public DelayEvent()
		{
		}

		public DelayEvent(int eventID)
		{
			eventID_ = eventID;
		}

		public DelayEvent(int eventID, int charType, int charIndex, string rep)
		{
			eventID_ = eventID;
			charType_ = charType;
			charIndex_ = charIndex;
			repParam_ = rep;
		}

		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, eventID_);
			StreamUtil.WriteInt(os, charType_);
			StreamUtil.WriteInt(os, charIndex_);
			StreamUtil.WriteString(os, repParam_);
			StreamUtil.WriteInt(os, delayFrame_);
			StreamUtil.WriteInt(os, active_);
			StreamUtil.WriteInt(os, exeLine_);
		}

		public void Load(InputStream ism)
		{
			eventID_ = StreamUtil.ReadInt(ism);
			charType_ = StreamUtil.ReadInt(ism);
			charIndex_ = StreamUtil.ReadInt(ism);
			repParam_ = StreamUtil.ReadString(ism);
			delayFrame_ = StreamUtil.ReadInt(ism);
			active_ = StreamUtil.ReadInt(ism);
			exeLine_ = StreamUtil.ReadInt(ism);
		}
	}
}
