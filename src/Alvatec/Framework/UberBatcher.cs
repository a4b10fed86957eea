/*
 * Draws model mesh parts either at once or deferred, grouping deferred parts by the Features mask
 * of their definition. Batch appends a part to the group for its mask and flags that group for
 * drawing. Render() then draws every flagged group in turn and resets its count, keeping its array
 * for the next round. Both paths end in Render(part, effect, configuration), which binds the
 * buffers, passes on SamplerState and issues one indexed draw.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using Alvatec.InfiniteRunway;

namespace Alvatec.Framework
{
	/// <summary>
	/// One deferred draw. The configuration is a class, so it is held by reference, and any change
	/// made to it before Render() is what gets drawn.
	/// </summary>
	internal struct UberBind
	{
		public ModelMeshPart part;
		public UberEffect effect;
		public UberConfiguration configuration;
	}

	class UberBatch
	{
		public int count;
		public UberBind[] parts;
	}

	class UberBatcher
	{
		/// <summary>
		/// Holds every batch ever created, keyed by Features mask, so arrays survive between
		/// frames. renderBatches holds only the batches given parts since the last Render().
		/// </summary>
		private Dictionary<int, UberBatch> uberBatches = new Dictionary<int, UberBatch>();
		private Dictionary<int, UberBatch> renderBatches = new Dictionary<int, UberBatch>();

		public SamplerState SamplerState
		{
			get;
			set;
		}

		public void Clear()
		{
			uberBatches.Clear();
			renderBatches.Clear();
			SamplerState = null;
		}

		/// <summary>
		/// Parts with no primitives are dropped. maxBinds sizes a batch only when it is first
		/// created, and a batch grows when more parts than that arrive before Render resets it.
		/// </summary>
		public void Batch(ModelMeshPart part, UberEffect effect, UberConfiguration configuration, bool immediate, int maxBinds)
		{
			if (part.PrimitiveCount > 0)
			{
				// An immediate draw skips both dictionaries and draws right now, ahead of any
				// parts already queued.
				if (immediate == true)
				{
					Render(part, effect, configuration);
					return;
				}

				UberBatch batch = null;

				int defHash = (int)configuration.Definition.Features;
				uberBatches.TryGetValue(defHash, out batch);

				if (batch == null)
				{
					batch = new UberBatch();
					batch.count = 0; ;
					batch.parts = new UberBind[maxBinds];
					uberBatches[defHash] = batch;
				}

				int count = batch.count;
				if (count >= batch.parts.Length)
				{
					// Doubles the capacity, or grows to 1 when the array is empty. A batch created
					// with maxBinds 0 goes from 0 to 1, and one full at 4 parts goes to 8.
					System.Array.Resize(ref batch.parts, System.Math.Max(count * 2, count + 1));
				}
				batch.parts[count].part = part;
				batch.parts[count].effect = effect;
				batch.parts[count].configuration = configuration;
				batch.count += 1;

				renderBatches[defHash] = batch;
			}
		}

		public void Render()
		{
			foreach (KeyValuePair<int, UberBatch> pair in renderBatches)
			{
				UberBatch batch = pair.Value;

				UberBind[] parts = batch.parts;

				for (int i = 0, n = batch.count; i < n; i++)
				{
					UberBind pp = parts[i];
					Render(pp.part, pp.effect, pp.configuration);
				}

				// Only the count is reset. The old entries stay in the array and are overwritten
				// by later Batch calls.
				batch.count = 0;
			}

			renderBatches.Clear();
		}

		public void Render(ModelMeshPart part, UberEffect effect, UberConfiguration configuration)
		{
			GraphicsDevice device = InfiniteRunwayGame.Instance.GraphicsDevice;

			device.SetVertexBuffer(part.VertexBuffer);
			device.Indices = part.IndexBuffer;

			effect.SamplerState = this.SamplerState;

			effect.Apply(configuration);
			device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
		}

	}

}
