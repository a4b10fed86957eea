// Keyboard keys are the XNA keys under the name the input code uses.
global using Key = Microsoft.Xna.Framework.Input.Keys;
