/*
 * Draws coloured line segments in world space with a HUD effect, from a shared array of 16
 * vertices. Load must run before Begin; callers fill Vertices and then draw between Begin and End,
 * which turn depth testing off and back on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
	public class LineRenderer : IGraphicsContent, IDisposable
	{
		const int maxVertices = 16;

		VertexDeclaration vertexDecl;
		Effect effect;

		VertexPositionColor[] lineVertices = new VertexPositionColor[maxVertices];

		public LineRenderer()
		{
		}

		public void Load()
		{
			effect = BaseGame.Content.Load<Effect>("Content\\Shaders\\hud");
			vertexDecl = new VertexDeclaration(BaseGame.Device, VertexPositionColor.VertexElements);
		}

		public void Dispose()
		{
			vertexDecl.Dispose();
			vertexDecl = null;
		}

		public VertexPositionColor[] Vertices
		{
			get { return lineVertices; }
		}

		public void Begin(Matrix view, Matrix proj)
		{
			BaseGame.Device.VertexDeclaration = vertexDecl;
			BaseGame.Device.RenderState.DepthBufferEnable = false;
			// There is no world matrix, so vertices are given in world coordinates.
			effect.Parameters["worldViewProj"].SetValue(view * proj);
			effect.Begin();
			effect.CurrentTechnique.Passes[0].Begin();
		}

		public void Render(int numLines)
		{
			// LineList reads two vertices per line, so the 16-entry array holds at most 8 lines
			// per call.
			BaseGame.Device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, lineVertices, 0, numLines);
		}

		public void End()
		{
			effect.CurrentTechnique.Passes[0].End();
			effect.End();
			BaseGame.Device.RenderState.DepthBufferEnable = true;
		}
	}
}
