/*
 * Builds a diagonal mass matrix by turning each weight P[i] of every quad, vertex, frame and solid
 * into mass (divided by g) and adding it, scaled by each alfa factor, to the diagonal of the dofs
 * listed in Aff[i]. A final pass raises tiny diagonal entries.
 */
using System;
using UtilityLibrary.Matematics;

namespace SolverRuntime
{
	internal static class MassesMatrixOperation
	{
		internal static void ComputeMassMatrix(ModelLibrary.Collections Collection, Program p, int N)
		{
			int dof;
			double minMass = 1E-05;
			double g = Operations.g;
			foreach (Objects.Quad quad in Collection.Quads.Collection.Values)
			{
				// Quads have seven weight slots; the other element types have six.
				for (int i = 0; i < 7; i++)
				{
					for (int j = 0; j < quad.Aff[i].N; j++)
					{
						// Read_Gdl indices are shifted down by one to give the matrix row.
						int quadDof = quad.Aff[i].Read_Gdl(j) - 1;
						// Sum accumulates, so dofs shared between elements add up; Abs keeps each
						// share non-negative, e.g. P = -20 with alfa 0.5 adds 10/g.
						p.LS.M.Sum(quadDof, quadDof, Math.Abs(quad.P[i] * quad.Aff[i].Read_Alfa(j) / g));
					}
				}
			}
			foreach (Objects.Vertex vertex in Collection.Vertices.Collection.Values)
			{
				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < vertex.Aff[i].N; j++)
					{
						int vertexDof = vertex.Aff[i].Read_Gdl(j) - 1;
						p.LS.M.Sum(vertexDof, vertexDof, Math.Abs(vertex.P[i] * vertex.Aff[i].Read_Alfa(j) / g));
					}
				}
			}
			foreach (Objects.Frame frame in Collection.Frames.Collection.Values)
			{
				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < frame.Aff[i].N; j++)
					{
						int frameDof = frame.Aff[i].Read_Gdl(j) - 1;
						p.LS.M.Sum(frameDof, frameDof, Math.Abs(frame.P[i] * frame.Aff[i].Read_Alfa(j) / g));
					}
				}
			}
			foreach (Objects.Solid solid in Collection.Solids.Collection.Values)
			{
				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < solid.Aff[i].N; j++)
					{
						int solidDof = solid.Aff[i].Read_Gdl(j) - 1;
						p.LS.M.Sum(solidDof, solidDof, Math.Abs(solid.P[i] * solid.Aff[i].Read_Alfa(j) / g));
					}
				}
			}
			for (dof = 0; dof < p.LS.N; dof++)
			{
				// Any diagonal whose magnitude is below 1E-05 gets 1E-05 added, so an empty entry
				// becomes 1E-05 rather than zero.
				if (Math.Abs(p.LS.M.Read(dof, dof)) < minMass)
				{
					p.LS.M.Sum(dof, dof, minMass);
				}
			}
		}
	}
}
