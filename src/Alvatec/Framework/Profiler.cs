using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alvatec.Framework
{
    /// <summary>
    /// The singleton instance of the profiler.
    /// </summary>
    public static class Profiler
    {
        public class Sample : IDisposable
        {
            public Sample(string name) 
            {
            }
            public Sample() : this(null) { }
            public void Dispose() { }
        }

        /// <summary>
        /// Root stays at the bottom of the stack. An EndProfile without a matching BeginProfile
        /// pops it, and CurrentProfile then throws.
        /// </summary>
        private static Stack<Profile> profileStack = new Stack<Profile>();
        private static Stopwatch stopwatch = new Stopwatch();

        public static Profile RootProfile { get; private set; }
        public static Profile CurrentProfile { get { return profileStack.Peek(); } }

        static Profiler()
        {
            RootProfile = new Profile("Root");
            profileStack.Push(RootProfile);
            stopwatch.Start();
        }

        /// <summary>
        /// Names the calling thread, once, so profiles and debuggers can tell worker threads apart.
        /// </summary>
        public static void SetCurrentThreadName(string name)
        {
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = name;
        }

        /// <summary>
        /// Closes the root's timing for the previous frame and reopens it at the same elapsed time.
        /// The first call counts the time since the static constructor ran.
        /// </summary>
        public static void BeginFrame()
        {
            RootProfile.End(stopwatch.Elapsed);
            RootProfile.Begin(stopwatch.Elapsed);
        }

        /// <summary>
        /// Begin profiling a name block
        /// Must be matched with a call to EndProfile
        /// </summary>
        /// <param name="name">A unique name</param>
        [System.Diagnostics.Conditional("TRACE")]
        public static void BeginProfile(string name)
        {
            // Automatically generate name from <class_name>.<method_name> if name is null or empty
            if (String.IsNullOrEmpty(name))
            {
                // Frame 2 skips this method and one caller, which is the parameterless overload. A
                // direct call with null names the caller's caller instead.
                var frame = new StackFrame(2);
                var method = frame.GetMethod();

                name = String.Format("{0}.{1}", method.DeclaringType.Name, method.Name);
            }

            Profile profile = null;

            // Reusing the same-named child under the current parent makes counts and times add up
            // across frames.
            if (CurrentProfile.Profiles.Contains(name))
            {
                profile = CurrentProfile.Profiles[name];
            }
            else
            {
                profile = new Profile(name);
                CurrentProfile.Profiles.Add(profile);
            }

            profileStack.Push(profile);

            profile.Begin(stopwatch.Elapsed);
        }

        /// <summary>
        /// Conditional("TRACE") removes calls, argument evaluation included, from builds without
        /// the TRACE symbol.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE")]
        public static void BeginProfile()
        {
            BeginProfile(null);
        }

        /// <summary>
        /// End profiling a named block.
        /// Must be matched with a call to BeginProfile.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE")]
        public static void EndProfile()
        {
            // Ends the innermost open block, so calls must nest in the reverse order of
            // BeginProfile.
            var profile = profileStack.Pop();

            profile.End(stopwatch.Elapsed);
        }
    }
}
