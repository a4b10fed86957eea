/*
 * Provides an in-game command console. ConsoleSystem registers itself as a game service and
 * component, and on its first Show it builds the console UI from XML and attaches a
 * LocalConsoleConnection to the TCP connector. Each Update polls the keyboard to toggle the
 * console, run the typed command on Enter and step through the command history. Commands are split
 * into a name and parameters and passed to ProcessCommand with the console connection. Every
 * object written back to that connection is appended to a log trimmed to 1000 characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Alvatec.Framework;
using Alvatec.Input;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// provides APIConnection to command console, and forwards Command and its Parameters to RenleLixConnector and then APIConnection.Write for retrieving in command console
	/// </summary>
	public class LocalConsoleConnection : APIConnection_Old
	{
		/// <summary>
		/// Starting with an empty delegate lets WriteObject raise the event without a null check.
		/// </summary>
		public event EventHandler ResponseReceived = delegate { };

		/// <summary>
		/// The written object becomes the event sender, and ConsoleSystem prints its ToString.
		/// </summary>
		public override void WriteObject<T>(T state)
		{
			ResponseReceived(state, EventArgs.Empty);
			base.WriteObject<T>(state);
		}
	}
	public class ConsoleSystem : GameComponent
	{
		/// <summary>
		/// These are static, so the UI is built once and shared across instances.
		/// </summary>
		private static Grid baseControl;
		private static TextBlock logTextBlock;
		private static TextBlock commandTextBlock;
		private static PageBase currentPage;
		private static bool visible;

		LocalConsoleConnection consoleConnection = new LocalConsoleConnection();
		public ConsoleSystem(Game game)
			: base(game)
		{
			game.Services.AddService(this);
			game.Components.Add(this);
		}

		public void Show()
		{
			// The connection is added and its event subscribed only on the first Show, so later
			// Shows add no duplicate log lines.
			if(baseControl == null)
			{
				Canvas XAMLBase = XamlLoader.Load("UI/Pages/ConsoleControl.xml");
				baseControl = XAMLBase.Children.First() as Grid;
				logTextBlock = XAMLBase.FindControl("logTextBlock") as TextBlock;
				logTextBlock.VerticalTextAlignment = VerticalAlignment.Bottom;
				logTextBlock.FontFamily = "Consolas";
				logTextBlock.ShowBackground = true;
				
				commandTextBlock = XAMLBase.FindControl("commandTextBlock") as TextBlock;
				commandTextBlock.IsEditable = true;
				commandTextBlock.ShowBackground = true;
				commandTextBlock.TextChanged += commandTextBlock_TextChanged;
				commandTextBlock.FontFamily = "Consolas";
				commandTextBlock.Text = string.Empty;
				commandTextBlock.EditPlaceholderText = "Enter Command. Use /help for command list";
				commandTextBlock.ShowPlaceHolderTextInEditBox = true;


				(InfiniteRunwayGame.Instance.Services.GetService<RenleLixConnector>() as RenleLixTCPConnector).AddConnection(consoleConnection);
				consoleConnection.ResponseReceived += consoleConnection_ResponseReceived;
			}

			visible = true;
			int bbWidth = InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth;
			int bbHeight = InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight;
			baseControl.Bounds = new Rectangle(0,0, bbWidth,bbHeight);

			// The page is remembered so Close removes the console from the page it was added to.
			currentPage = WindowContainer.Instance.CurrentPage;
			currentPage.UIManager.AddChild(baseControl);
			WindowContainer.Instance.CurrentPage.UIManager.SetModal(baseControl);
			UIControl.FocusedControl = commandTextBlock;
		}

		void commandTextBlock_TextChanged(object sender, EventArgs e)
		{
			// The grave-accent key is part of the toggle chord, so its character is removed from
			// the command text.
			if (commandTextBlock.Text.Contains('`'))
				commandTextBlock.Text = commandTextBlock.Text.Replace("`", string.Empty);
		}

		void consoleConnection_ResponseReceived(object sender, EventArgs e)
		{
			AddText(sender.ToString());
		}
		StringBuilder logString = new StringBuilder();
		/// <summary>
		/// The log keeps only its last 1000 characters, so trimming can cut the oldest line partway
		/// through.
		/// </summary>
		void AddText(string line)
		{
			logString.AppendLine(line);
			int lastCharacters = 1000;
			if(logString.Length > lastCharacters)
			{
				string temp = logString.ToString();
				logString.Clear();
				logString.Append(temp.Substring(temp.Length - lastCharacters, lastCharacters));
			}
			logTextBlock.Text = logString.ToString();
		}

		int currentCommandIndex = 0;
		private bool shiftDown = false;
		private bool graveDown = false;
		List<string> lastCommands = new List<string>();
		int lastToggle;
		public override void Update(GameTime gameTime)
		{
			if (InputService.Instance == null)
				return;

			// While the command box has focus, game commands are disabled so typing doesn't
			// trigger them.
			if (UIControl.FocusedControl != null && UIControl.FocusedControl.Equals(commandTextBlock))
				InputService.Instance.DisableCommands = true;
			else
				InputService.Instance.DisableCommands = false;

			if (visible && (InputService.Instance.Keyboard.GetKeyState(Key.Return) == eButtonState.Pressed || InputService.Instance.Keyboard.GetKeyState(Key.Enter) == eButtonState.Pressed))
			{
				ExecuteCommand();
			}

			// Pressed sets each flag and Released clears it; any other state leaves the flag as it
			// was.
			if (InputService.Instance.Keyboard.GetKeyState(Key.KeyPadMultiply) == eButtonState.Pressed)
				shiftDown = true;
			else if (InputService.Instance.Keyboard.GetKeyState(Key.KeyPadMultiply) == eButtonState.Released)
				shiftDown = false;

			if (InputService.Instance.Keyboard.GetKeyState(Key.GraveAccent) == eButtonState.Pressed)
				graveDown = true;
			else if (InputService.Instance.Keyboard.GetKeyState(Key.GraveAccent) == eButtonState.Released)
				graveDown = false;

			if (shiftDown && graveDown)
			{
				// While both keys are held, the console toggles at most once every 500 ms.
				if (Math.Abs(Environment.TickCount - lastToggle) > 500)
				{
					lastToggle = Environment.TickCount;
					Toggle();
				}
			}

			if (InputService.Instance.Keyboard.GetKeyState(Key.KeyPadPeriod) == eButtonState.Pressed)
				SetLastCommand(currentCommandIndex - 1);

			if (InputService.Instance.Keyboard.GetKeyState(Key.Keypad2) == eButtonState.Pressed)
				SetLastCommand(currentCommandIndex + 1);

			base.Update(gameTime);

		}

		private void SetLastCommand(int index)
		{
			// Clamps the index into the history: with 3 commands, -1 becomes 0 and 5 becomes 2.
			// With an empty history the index ends at -1 and nothing changes.
			currentCommandIndex = Math.Min(lastCommands.Count - 1, Math.Max(index, 0));
			if (lastCommands.Count == 0)
				return;
			commandTextBlock.Text = lastCommands[currentCommandIndex];
		}

		void ExecuteCommand()
		{
			if (commandTextBlock == null)
				return;

			string command = commandTextBlock.Text;

			if (string.IsNullOrEmpty(command))
				return;

			// Set before Add, so it equals the new count, one past the end; stepping back once
			// lands on the newest command.
			currentCommandIndex = lastCommands.Count + 1;
			lastCommands.Add(command);
			AddText("> " + command);
			// The console handles "clear" itself without sending it, and it also wipes the
			// just-echoed "> clear".
			if (command == @"clear")
			{
				logString.Clear();
				logTextBlock.Text = logString.ToString();
			}
			else
			{
				// "tp x=1 fast" yields command "tp" with parameters {Name x, Value 1} and {Value
				// fast}. Tokens with two or more '=' are dropped, and a double space yields an
				// empty value.
				string[] arguments = command.Split(' ');
				
				List<Alvatec.PRIRETRO.CallParameter> parameters = new List<PRIRETRO.CallParameter>();
				int nargs = (arguments.Length - 1);
				if (arguments.Any())
				{
					string commandName = arguments[0];
					for (int i = 1; i < nargs + 1; i++)
					{
						string[] variable = arguments[i].Split('=');
						if (variable.Length == 2)
						{
							parameters.Add(new Alvatec.PRIRETRO.CallParameter() { Name = variable[0], Value = variable[1] });
						}
						else if (variable.Length == 1)
						{
							parameters.Add(new Alvatec.PRIRETRO.CallParameter() { Value = variable[0] });
						}
					}
					(InfiniteRunwayGame.Instance.Services.GetService<RenleLixConnector>() as RenleLixTCPConnector).ProcessCommand(new Alvatec.PRIRETRO.APICall() {Command = commandName, Parameters = parameters.ToArray()}, consoleConnection);
				}
			}
			commandTextBlock.Text = String.Empty;
		}

		
		public void Close()
		{
			visible = false;

			if (currentPage != null)
				currentPage.UIManager.RemoveChild(baseControl);
			WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
		}

		internal void Toggle()
		{
			if (visible)
				Close();
			else
				Show();
		}
	}
}
