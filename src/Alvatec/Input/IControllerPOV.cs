/*
 * Defines a controller point-of-view hat whose value is a two-dimensional vector.
 */
namespace Alvatec.Input
{
	using Microsoft.Xna.Framework;

	public interface IControllerPOV
	{
		int Index { get; }
		IController Controller { get; }
		string Name { get; }
		Vector2 Value { get; }

		void Update();
	}
}
