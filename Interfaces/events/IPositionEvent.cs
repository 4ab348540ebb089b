using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for IPositionEvent.
	/// </summary>
	public interface IPositionEvent : IEventObject
	{
		/// <summary>
		/// Expected to match the X and Y of GetPosition, as PositionEvent does.
		/// </summary>
		double GetX();
		double GetY();

		Position3D GetPosition();
	}
}
