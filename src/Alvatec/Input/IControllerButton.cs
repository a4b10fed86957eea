/*
 * Defines a controller button that reports its state and raises events when pressed and released.
 */
namespace Alvatec.Input
{
	using System;

	public enum eButtonState
	{
		Up,
		Down,
		Pressed,
		Released,
		NoChange
	}

	public interface IControllerButton
	{
		event EventHandler ButtonReleased;
		event EventHandler ButtonPressed;

		IController Controller { get; }
		int Index { get; }
		string Name { get; }
		bool Pressed { get; }
		eButtonState State { get; }
	}
}
