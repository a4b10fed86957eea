/*
 * Reads comma-separated text sentences from a TCP device on a background thread and raises "$RPYL"
 * attitude sentences as AHRSState through AHRSDataReceived. Start launches ProcessingMethod, which
 * connects and passes each line to ParseLine until the stream ends. If the connection fails, the
 * thread ends and no event is raised. Handlers run on that reader thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Alvatec.InfiniteRunway
{
	public class AHRS
	{
		Thread processThread = null;

		/// <summary>
		/// The empty default handler lets ParseLine invoke the event without a null check.
		/// </summary>
		public event EventHandler<AHRSDataEventArgs> AHRSDataReceived = delegate { };
		byte[] buffer = new byte[1024];
		/// <summary>
		/// MinValue lets the first attitude sentence pass the 100 ms throttle at once.
		/// </summary>
		DateTime lastAttitudeRaised = DateTime.MinValue;


		public AHRS()
		{
		}

		public void Start()
		{
			processThread = new Thread(ProcessingMethod);
			// A background thread does not keep the process alive when it exits.
			processThread.IsBackground = true;
			processThread.Start();
		}

		void ParseLine(string line)
		{
			string[] tokens = line.Split(new char[] { ',' });

			if (!tokens.Any())
				return;

			string command = tokens[0];

			// Strips a "*HELLO*" greeting glued to the first field, so "*HELLO*$RPYL" still
			// matches.
			if (command.StartsWith("*HELLO"))
				command = command.Replace("*HELLO*", string.Empty);

			if (command == "$RPYL")
			{
				AHRSState state = new AHRSState();

				// Angles and rates arrive in tenths, so "123" becomes 12.3, while GForces arrives
				// in thousandths, so "1000" becomes 1.0.
				state.Roll = (float.Parse(tokens[1]) / 10);
				state.Pitch = (float.Parse(tokens[2]) / 10);
				state.Yaw = (float.Parse(tokens[3]) / 10);
				state.SideSlip = (float.Parse(tokens[4]) / 10);
				state.YawRate = (float.Parse(tokens[5]) / 10);
				state.GForces = (float.Parse(tokens[6]) / 1000);
				// The field is read as signed and then reinterpreted, so "-1" becomes 65535.
				state.ErrorCode = (ErrorCode)(ushort)short.Parse(tokens[7]);

				// Attitude updates are raised at most once per 100 ms; reading itself never pauses.
				DateTime now = DateTime.UtcNow;
				if (now - lastAttitudeRaised >= TimeSpan.FromMilliseconds(100))
				{
					lastAttitudeRaised = now;
					AHRSDataReceived(this, new AHRSDataEventArgs(state));
				}

			}
			else if (command == "$APENV1")
			{
				AirDataState state = new AirDataState();

				state.Airspeed = float.Parse(tokens[1]);
				state.Altitude = float.Parse(tokens[2]);
				state.VerticalSpeed = float.Parse(tokens[6]);

			}
			else if (command == "$APPOWER")
			{
				BatteryState state = new BatteryState();

				state.Voltage = float.Parse(tokens[1]);
				state.Amps = float.Parse(tokens[2]);
				state.Level = float.Parse(tokens[3]);
			}
		}

		public void myReadCallBack(IAsyncResult ar)
		{
		}

		void ProcessingMethod(Object context)
		{
			IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("169.254.1.1"), 2000);
			TcpClient tcpclnt = new TcpClient();

			try
			{
				tcpclnt.Connect(endPoint);
			}
			catch (SocketException)
			{
				tcpclnt.Close();
				return;
			}

			NetworkStream ns = tcpclnt.GetStream();
			StreamReader sr = new StreamReader(ns);

			while (!sr.EndOfStream)
			{
				string line = sr.ReadLine();
				try
				{
					// A malformed number, too few fields or an out-of-range value drops only that
					// line, and reading continues.
					ParseLine(line);
				}
				catch (FormatException) { }
				catch (IndexOutOfRangeException) { }
				catch (OverflowException) { }
			}
		}
	}
}
