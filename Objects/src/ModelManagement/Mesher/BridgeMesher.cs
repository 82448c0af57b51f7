/*
 * Builds a bridge finite-element mesh from the wizard's bridge definition and returns it as a
 * SortedList of elements keyed by integer. The deck width is cut into a stack of rows. Each row is
 * meshed by AddBridgeRow1 or AddBridgeRow2 and then sheared for the skew angle, and the two edge
 * rows also taper from Width at Zlevel down to WidthTopPile at height 0. After all rows,
 * AddSpallePile and then AddSurfaceRestraints add their elements, and three passes follow in a
 * fixed order: normals are reset to the skew normal, heights get the longitudinal slope, and
 * curved trunks bend the straight mesh. The maximum quad length is shared static state held in
 * DefaultValues, and every build overwrites it, for this mesher and for WallMesher, with the
 * definition's Nl.
 */
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using static System.Math;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
	public static partial class BridgeMesher
	{
		/// <summary>
		/// Lunghezza massima delle sottodivisioni elementari dovuti all'area di influenza 
		/// dei carichi parzializzati e agli elementi muro, in metri
		/// </summary>
		public static float QuadLengthMax { get { return DefaultValues.ArcoMesherQuadLengthMax; } set { DefaultValues.ArcoMesherQuadLengthMax = value; } }

		/// <summary>
		/// Numero minimo di quad nella larghezza dell'arco
		/// </summary>
		public static int QuadNumMin { get { return DefaultValues.ArcoMesherQuadNumMin; } set { DefaultValues.ArcoMesherQuadNumMin = value; } }

		/// <summary>
		/// Picks the builder from the wizard type held by the Model instance; both the returned
		/// list and SpanElements come from whichever builder runs.
		/// </summary>
		public static SortedList<int, Element> AddBridge(CancellationToken ct, ref ModelLibrary.Collections collections, Bridge bridge, out List<Element> SpanElements)
		{
			// Only the masonry rail bridge (its walls and back fill) uses AddBridge2. Every other
			// wizard value (the lanes and elevations of the other two), including ones not listed,
			// falls through to AddBridge1.
			switch (Model.GetIstance().Wizard)
			{
				case UtilityLibrary.Tipi.WizardEnum.RailBridge:
				case UtilityLibrary.Tipi.WizardEnum.RoadBridge:
					return AddBridge1(ct, ref collections, bridge, out SpanElements);
				case UtilityLibrary.Tipi.WizardEnum.RailBridge2:
					return AddBridge2(ct, ref collections, bridge, out SpanElements);
				default: break;
			}
			return AddBridge1(ct, ref collections, bridge, out SpanElements);

		}

		/// <summary>
		/// Row widths, heights and materials come from the definition's wn strips, with one or more
		/// rows per strip; the top level Zlevel is the highest elevation.
		/// </summary>
		public static SortedList<int, Element> AddBridge1(CancellationToken ct, ref ModelLibrary.Collections collections, Bridge bridge, out List<Element> SpanElements)
		{
			SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
			SpanElements = new List<Element>();

			ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();

			WallMesher.QuadLengthMax = bridgeDefinition.Nl;
			QuadLengthMax = bridgeDefinition.Nl;

			// Set for each row to 4 when the row has a positive height and to 3 otherwise; the
			// value left by the last row is also what AddSurfaceRestraints receives.
			int imposta = 3;

			Elevations Es = Model.wizardBridge.GetBridgeElevations();

			float W1 = Model.wizardBridge.GetBridgeDefinition().WidthTopPile;
			float W2 = Model.wizardBridge.GetBridgeDefinition().Width;
			float Zlevel = Model.wizardBridge.getMaxHeigthElevations();//Getpiano di spiccato

			// Converts degrees to radians; the skew scale factor stretches every width measured
			// across the bridge.
			float InclinationAngle = Model.wizardBridge.GetBridgeDefinition().InclinationAngle * MathHelper.Pi / 180;
			float scaleFactorInclinationAngle = Model.wizardBridge.GetBridgeDefinition().GetScaleFactorInclinationAngle();

			// Ytopmaggiorato is the deck Width and YbottomMaggiorato is WidthTopPile, each
			// stretched by the skew factor.
			float Ytopmaggiorato = W2 * scaleFactorInclinationAngle;
			float YbottomMaggiorato = W1 * scaleFactorInclinationAngle;

			// Unit vector in the XY plane; at angle 0 it is (0,-1,0), pointing toward decreasing
			// Y, the direction in which rows are stacked. The edge rows are projected along it.
			Vector3 normale = new Vector3((float)-Sin(InclinationAngle), (float)-Cos(InclinationAngle), 0);

			float trunkWidthMax = 10000f; //larghezza massimo ammissibile del tronco

			List<int> materialKeys = new List<int>();
			List<float> rowWidths = new List<float>();
			List<float> Ynodi = new List<float>();
			List<float> YnodiTopMaggiorati = new List<float>();
			foreach (var tronco in ModelLibrary.Model.wizardBridge.GetBridgeDefinition().wn)
			{
				// n is Operations.Arrotonda of Width over trunkWidthMax, and every row of the
				// strip then gets Width/n, stretched by the skew factor.
				int n = Operations.Arrotonda(tronco.Width / trunkWidthMax); //numero di principali sottodivisioni di un tronco

				float TroncoLength = tronco.Width / n * scaleFactorInclinationAngle;

				for (int i = 0; i < n; i++)
				{
					// The three lists are parallel, with one entry per row: top width, row height
					// and material key.
					YnodiTopMaggiorati.Add(TroncoLength);
					rowWidths.Add(tronco.Height);
					materialKeys.Add(tronco.MaterialKey);
				}
			}

			//Aumento della larghezza del ponte nella prima fila di conci
			int trunk_divisions = YnodiTopMaggiorati.Count;

			// Both cursors start at half their width, so the stack is centred on Y = 0. Ybottom
			// starts at Width/2 and steps through the top widths; Ytop starts at WidthTopPile/2
			// and steps through the base widths.
			float Ybottom = Ytopmaggiorato / 2f / scaleFactorInclinationAngle;
			float Ytop = YbottomMaggiorato / 2f / scaleFactorInclinationAngle;

			List<ModelLibrary.Wizard.Bridge.Span> AlletteList = Model.wizardBridge.DataList.Where(x => x is ModelLibrary.Wizard.Bridge.Span).Select(x => x as ModelLibrary.Wizard.Bridge.Span).ToList();

			for (int i = 0; i < trunk_divisions; i++)
			{
				float RowWidthTop = YnodiTopMaggiorati[i];
				float RowWidthBottom;//incremento larghezza ponte sul primo concio
				// The two edge rows absorb the width difference: each gets half of
				// (YbottomMaggiorato - Ytopmaggiorato) extra at its base. Example with Width 8,
				// WidthTopPile 10 and no skew: an edge row 1 wide at the top is 2 wide at the
				// base.
				if (i == 0 || i == trunk_divisions - 1)
				{
					RowWidthBottom = RowWidthTop + (YbottomMaggiorato - Ytopmaggiorato) / 2f;
				}
				else
				{
					RowWidthBottom = RowWidthTop;
				}

				// Base widths for each row, handed to AddSpallePile after the loop.
				Ynodi.Add(RowWidthBottom);

				// A half-step before the row and a half-step after it keep each cursor on the
				// row's centre line during the calls below. Example: Ybottom 4 and a row 1 wide
				// give a centre of 3.5, then 3 for the next row.
				Ybottom -= RowWidthTop / 2f / scaleFactorInclinationAngle;
				Ytop -= RowWidthBottom / 2f / scaleFactorInclinationAngle;

				List<float> speds = Model.wizardBridge.getAbscissaElevationSections();

				if (rowWidths[i] > 0f)
				{ imposta = 4; }
				else
				{ imposta = 3; }

				// Element counts before and after the row.
				// ModificaInclinazionePianoVerticaleTimpani treats keys count1+1 to count2 as the
				// row's new elements, so keys must run from 1 up to Count without gaps.
				int count1 = tempSortedElements.Count;
				AddBridgeRow1(ct, ref tempSortedElements, ref SpanElements, ref collections, ref bridge, AlletteList, speds, Es, imposta, Zlevel, 0, RowWidthTop, RowWidthTop, Ybottom, normale, rowWidths[i], materialKeys[i]);

				int count2 = tempSortedElements.Count;
				// The deck cursor goes in as Ytop at height Zlevel and the base cursor as Ybottom
				// at height 0, so an edge row's outer face runs from one to the other.
				ModificaInclinazionePianoVerticaleTimpani(ref tempSortedElements, i, trunk_divisions, count1, count2, Ybottom, Ytop, Zlevel, 0, RowWidthTop, RowWidthBottom, normale, InclinationAngle);

				Ybottom -= RowWidthTop / 2f / scaleFactorInclinationAngle;
				Ytop -= RowWidthBottom / 2f / scaleFactorInclinationAngle;
			}

			// Runs after every row, so Ynodi holds all base widths.
			AddSpallePile(ct, ref tempSortedElements, collections, bridge, Ynodi, YbottomMaggiorato, scaleFactorInclinationAngle, normale, InclinationAngle);

			// The surface-restraint load case is the Id of the first condition whose Action is 7,
			// otherwise key 0. If that key is absent, the first condition's key is used, so
			// LoadConditions must not be empty.
			int surfaceRestraint1LoadCaseKey = 0;
			var A_LoadConditions = collections.LoadConditions.Values.Where(x => x.Action == 7);
			if (A_LoadConditions.Count() > 0)
			{
				surfaceRestraint1LoadCaseKey = A_LoadConditions.First().Id;
			}
			if (!collections.LoadConditions.ContainsKey(surfaceRestraint1LoadCaseKey))
			{
				surfaceRestraint1LoadCaseKey = collections.LoadConditions.First().Key;
			}

			List<float> speds2 = Model.wizardBridge.getAbscissaElevationSections();
			// Receives the last row's imposta and the Ybottom left after the final row, which is
			// the far edge of the stack.
			AddSurfaceRestraints(ct, ref tempSortedElements, ref SpanElements, ref collections, ref bridge, AlletteList, speds2, Es, imposta, Ytopmaggiorato, Ybottom, normale, surfaceRestraint1LoadCaseKey);

			// Order matters here. Normals are reset for the skew before the curvature pass reads
			// the sign of their Y, and the slope is applied while X is still the straight
			// abscissa, before curvature moves the nodes.
			ModificaPonteInclinato(ct, ref tempSortedElements);
			ModificaInclinazionePianoImposta(ref tempSortedElements);
			ModificaPonteCurva(ref tempSortedElements);

			return tempSortedElements;
		}

		/// <summary>
		/// Masonry variant. Rows come from three zones across Width: wall 0, the fill between the
		/// walls, and wall 1. The back fill takes the place of the elevations for row meshing and
		/// surface restraints, and Zlevel is read from the definition.
		/// </summary>
		public static SortedList<int, Element> AddBridge2(CancellationToken ct, ref ModelLibrary.Collections collections, Bridge bridge, out List<Element> SpanElements)
		{
			SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
			SpanElements = new List<Element>();

			// Keys and back-fill Z are set before the back fill is passed to any row.
			Model.wizardBridge.SetKeys();

			ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
			ModelLibrary.Wizard.Bridge.BackFill backFill = Model.wizardBridge.GetBackFill();
			backFill.SetZ();

			WallMesher.QuadLengthMax = bridgeDefinition.Nl;
			QuadLengthMax = bridgeDefinition.Nl;

			int imposta = 3;

			float W1 = Model.wizardBridge.GetBridgeDefinition().WidthTopPile;
			float W2 = Model.wizardBridge.GetBridgeDefinition().Width;
			float Zlevel = bridgeDefinition.Zlevel;//Getpiano di spiccato

			float InclinationAngle = Model.wizardBridge.GetBridgeDefinition().InclinationAngle * MathHelper.Pi / 180;
			float scaleFactorInclinationAngle = Model.wizardBridge.GetBridgeDefinition().GetScaleFactorInclinationAngle();

			float Ytopmaggiorato = W2 * scaleFactorInclinationAngle;
			float YbottomMaggiorato = W1 * scaleFactorInclinationAngle;

			Vector3 normale = new Vector3((float)(-Math.Sin(InclinationAngle)), (float)(-Math.Cos(InclinationAngle)), 0);

			// Nt acts as a target row width: each zone's width divided by it, through
			// Operations.Arrotonda, gives that zone's row count.
			float numeroConci = bridgeDefinition.Nt;

			List<int> materialKeys = new List<int>();
			List<float> rowWidths = new List<float>();
			List<float> Ynodi = new List<float>();
			List<float> YnodiTopMaggiorati = new List<float>();

			// The middle zone's width is Width minus both wall widths.
			int[] num_concigioXmat = new int[3]
			{
				Operations.Arrotonda(bridgeDefinition.MasonryBridgeWalls[0].Width / numeroConci),
				Operations.Arrotonda((W2-bridgeDefinition.MasonryBridgeWalls[0].Width-bridgeDefinition.MasonryBridgeWalls[1].Width)/ numeroConci),
				Operations.Arrotonda(bridgeDefinition.MasonryBridgeWalls[1].Width / numeroConci)
			};

			// The fill zone has height 0 and material key 0, so its rows get imposta 3, while wall
			// rows of positive height get 4.
			float[] altezzeConci = new float[3]
			{
				 bridgeDefinition.MasonryBridgeWalls[0].Height,
				 0,
				 bridgeDefinition.MasonryBridgeWalls[1].Height
			};

			// Each zone is split into equal rows whose stretched widths add up to the zone width
			// times the skew factor.
			float[] larghezzeConci = new float[3]
			{
				 bridgeDefinition.MasonryBridgeWalls[0].Width / num_concigioXmat[0]* scaleFactorInclinationAngle,
				 (W2-bridgeDefinition.MasonryBridgeWalls[0].Width-bridgeDefinition.MasonryBridgeWalls[1].Width)/ num_concigioXmat[1]* scaleFactorInclinationAngle,
				 bridgeDefinition.MasonryBridgeWalls[1].Width / num_concigioXmat[2]* scaleFactorInclinationAngle
			};

			int[] matConci = new int[3]
			{
				 bridgeDefinition.MasonryBridgeWalls[0].MaterialKey,
				 0,
				 bridgeDefinition.MasonryBridgeWalls[1].MaterialKey
			};

			// Rows are laid out as wall 0, then fill, then wall 1, so when each wall has at least
			// one row, the edge rows i = 0 and last belong to the walls.
			for (int jj = 0; jj < 3; jj++)
			{
				for (int ii = 0; ii < num_concigioXmat[jj]; ii++)
				{
					YnodiTopMaggiorati.Add(larghezzeConci[jj]);
					rowWidths.Add(altezzeConci[jj]);
					materialKeys.Add(matConci[jj]);
				}
			}

			//Aumento della larghezza del ponte nella prima fila di conci
			int trunk_divisions = YnodiTopMaggiorati.Count;

			float Ybottom = Ytopmaggiorato / 2f / scaleFactorInclinationAngle;
			float Ytop = YbottomMaggiorato / 2f / scaleFactorInclinationAngle;

			List<ModelLibrary.Wizard.Bridge.Span> AlletteList = Model.wizardBridge.DataList.Where(x => x is ModelLibrary.Wizard.Bridge.Span).Select(x => x as ModelLibrary.Wizard.Bridge.Span).ToList();

			for (int i = 0; i < trunk_divisions; i++)
			{
				float RowWidthTop = YnodiTopMaggiorati[i];
				float RowWidthBottom;//incremento larghezza ponte sul primo concio
				if (i == 0 || i == trunk_divisions - 1)
				{
					RowWidthBottom = RowWidthTop + (YbottomMaggiorato - Ytopmaggiorato) / 2f;
				}
				else
				{
					RowWidthBottom = RowWidthTop;
				}

				Ynodi.Add(RowWidthBottom);

				Ybottom -= RowWidthTop / 2f / scaleFactorInclinationAngle;
				Ytop -= RowWidthBottom / 2f / scaleFactorInclinationAngle;

				List<float> speds = Model.wizardBridge.getAbscissaElevationSections();

				if (rowWidths[i] > 0f)
				{ imposta = 4; }
				else
				{ imposta = 3; }

				int count1 = tempSortedElements.Count;
				AddBridgeRow2(ct, ref tempSortedElements, ref SpanElements, ref collections, ref bridge, AlletteList, speds, backFill, imposta, Zlevel, 0, RowWidthTop, RowWidthTop, Ybottom, normale, rowWidths[i], materialKeys[i]);

				int count2 = tempSortedElements.Count;
				ModificaInclinazionePianoVerticaleTimpani(ref tempSortedElements, i, trunk_divisions, count1, count2, Ybottom, Ytop, Zlevel, 0, RowWidthTop, RowWidthBottom, normale, InclinationAngle);

				Ybottom -= RowWidthTop / 2f / scaleFactorInclinationAngle;
				Ytop -= RowWidthBottom / 2f / scaleFactorInclinationAngle;
			}

			AddSpallePile(ct, ref tempSortedElements, collections, bridge, Ynodi, YbottomMaggiorato, scaleFactorInclinationAngle, normale, InclinationAngle);

			// Key 7 is used directly as a load-condition key instead of being searched by Action;
			// the first key is the fallback.
			int surfaceRestraint1LoadCaseKey = 7;
			if (!collections.LoadConditions.ContainsKey(surfaceRestraint1LoadCaseKey))
			{
				surfaceRestraint1LoadCaseKey = collections.LoadConditions.First().Key;
			}

			List<float> speds2 = Model.wizardBridge.getAbscissaElevationSections();
			AddSurfaceRestraints(ct, ref tempSortedElements, ref SpanElements, ref collections, ref bridge, AlletteList, speds2, backFill, imposta, Ytopmaggiorato, Ybottom, normale, surfaceRestraint1LoadCaseKey);

			ModificaPonteInclinato(ct, ref tempSortedElements);
			ModificaInclinazionePianoImposta(ref tempSortedElements);
			ModificaPonteCurva(ref tempSortedElements);

			return tempSortedElements;
		}

		/// <summary>
		/// Adds the longitudinal slope: each node's Z grows by X times Slope, and each surface
		/// restraint's Zg grows by the X of its third node. Example: Slope 0.02 and X 50 raise Z by
		/// 1. The loop walks every integer key from first to last, so the keys must be contiguous.
		/// </summary>
		private static void ModificaInclinazionePianoImposta(ref SortedList<int, Element> tempSortedElements)
		{
			float piano_pendenza = Model.wizardBridge.GetBridgeDefinition().Slope;
			int first_key, last_key;
			first_key = tempSortedElements.Keys.FirstOrDefault();
			last_key = tempSortedElements.Keys.LastOrDefault();
			for (int k = first_key; k <= last_key; k++)
			{
				Element ele = tempSortedElements[k];
				if (ele is Node)
				{
					var node = ele as Node;
					node.Z += node.X * piano_pendenza;
				}
				else if (ele is SurfaceRestraint)
				{
					var item = ele as SurfaceRestraint;
					// This pass does not change node X, so the value read is the same whether or
					// not the node has been visited yet.
					Node node = tempSortedElements[item.NodeKey3].GetAs<Node>();
					item.Zg += node.X * piano_pendenza;
				}
			}
		}

		/// <summary>
		/// Bends the straight mesh trunk by trunk. For each trunk, the normals are turned first,
		/// then the nodes are placed through GetCurvaturaCorrezione in the trunk's frame, and then
		/// the frame moves to the trunk's end for the next trunk.
		/// </summary>
		private static void ModificaPonteCurva(ref SortedList<int, Element> tempSortedElements)
		{
			ModelLibrary.Wizard.Bridge.BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();

			// With no curved trunk, the mesh stays straight.
			if (bridgeDefinition.Trunks.Values.Count(x => x.Trunk != TrunkEnum.Straight) == 0)
			{
				return;
			}

			//Piano di riferimento del tronco di ponte curvo corrente
			ReferenceSystem referenceSystem = new ReferenceSystem();

			//Centro del sistema di riferimento in coordinate globali del progetto
			Vector3 I = Vector3.Zero;

			Vector3 NormaleNewPoint, rSys;

			int index, i, j, k;
			float x0newPoint, beta, segno, allineamento;

			// Trunk start abscissas, in the order Trunks.Values yields them. A trunk covers [its
			// X, next X), and the last one is open-ended.
			float[] escursioniAsse = bridgeDefinition.Trunks.Values.Select(x => x.X).ToArray();
			float x0, xF;

			int n = bridgeDefinition.Trunks.Count;
			int m = 0;
			j = tempSortedElements.Keys.FirstOrDefault();
			k = tempSortedElements.Keys.LastOrDefault();

			foreach (BridgeTrunk trunk in bridgeDefinition.Trunks.Values)
			{
				x0 = escursioniAsse[m];
				if (m + 1 < escursioniAsse.Length)
					xF = escursioniAsse[m + 1];
				else
					xF = float.PositiveInfinity;

				//prima riordino la normale di ogni triangolo/quad
				for (index = j; index <= k; index++)
				{
					Element element = tempSortedElements[index];
					if (element is Quad)
					{
						Quad quad = element as Quad;
						for (i = 0; i < 4; i++)
						{
							Node node = tempSortedElements[quad.NodeKeys[i]].GetAs<Node>();
							// Normals are set from the node's straight X, which is why this pass
							// runs before the node pass rewrites X. The arc angle is beta = (X -
							// x0)/Ro, and the new normal keeps the sign of the old normal's Y.
							// Example: Ro 100 and X - x0 = 50 give beta 0.5 rad, a normal of about
							// (0.479, 0.878, 0) before rotation into the trunk frame.
							if (x0 <= node.X && node.X < xF)
							{
								x0newPoint = node.X - x0;
								rSys = new Vector3(0, node.Y, node.Z);
								// An infinite radius is a straight trunk, where the normal is ±Y
								// in the trunk frame.
								if (!float.IsInfinity(trunk.Ro))
								{
									beta = x0newPoint / trunk.Ro;
									segno = Sign(quad.Normal[i].Y);
									NormaleNewPoint = new Vector3((float)(segno * Sin(beta)), (float)(segno * Cos(beta)), 0);
								}
								else
								{
									segno = Sign(quad.Normal[i].Y);
									NormaleNewPoint = new Vector3(0, segno, 0); //elemento centrato
								}
								NormaleNewPoint = referenceSystem.GetVector3RotatedToGlobalReferenceSystem(NormaleNewPoint);
								quad.SetNormal(i, NormaleNewPoint);
							}
						}
					}
					else if (element is Vertex)
					{
						Vertex vertex = element as Vertex;
						// The same angle rule as for quads, applied over the triangle's three
						// nodes.
						for (i = 0; i < 3; i++)
						{
							Node node = tempSortedElements[vertex.NodeKeys[i]].GetAs<Node>();
							if (x0 <= node.X && node.X < xF)
							{
								x0newPoint = node.X - x0;
								rSys = new Vector3(0, node.Y, node.Z);
								if (!float.IsInfinity(trunk.Ro))
								{
									beta = x0newPoint / trunk.Ro;
									segno = Sign(vertex.Normal[i].Y);
									NormaleNewPoint = new Vector3((float)(segno * Sin(beta)), (float)(segno * Cos(beta)), 0);
								}
								else
								{
									segno = Sign(vertex.Normal[i].Y);
									NormaleNewPoint = new Vector3(0, segno, 0); //elemento centrato
								}
								NormaleNewPoint = referenceSystem.GetVector3RotatedToGlobalReferenceSystem(NormaleNewPoint);
								vertex.SetNormal(i, NormaleNewPoint);
							}
						}
					}
					else if (element is GeometryLineRestraint)
					{
						GeometryLineRestraint geometryLineRestraint = element as GeometryLineRestraint;
						// Line restraints get the same rule on their two nodes.
						for (i = 0; i < 2; i++)
						{
							Node node = tempSortedElements[geometryLineRestraint.NodeKeys[i]].GetAs<Node>();
							if (x0 <= node.X && node.X < xF)
							{
								x0newPoint = node.X - x0;
								rSys = new Vector3(0, node.Y, node.Z);
								if (!float.IsInfinity(trunk.Ro))
								{
									beta = x0newPoint / trunk.Ro;
									segno = Sign(geometryLineRestraint.Normal[i].Y);
									NormaleNewPoint = new Vector3((float)(segno * Sin(beta)), (float)(segno * Cos(beta)), 0);
								}
								else
								{
									segno = Sign(geometryLineRestraint.Normal[i].Y);
									NormaleNewPoint = new Vector3(0, segno, 0); //elemento centrato
								}
								NormaleNewPoint = referenceSystem.GetVector3RotatedToGlobalReferenceSystem(NormaleNewPoint);
								geometryLineRestraint.SetNormal(i, NormaleNewPoint);
							}
						}
					}
				}
				//poi riordino le proprietà di ogni triangolo/quad
				for (index = j; index <= k; index++)
				{
					Element element = tempSortedElements[index];
					// IsPropertyCustomized marks a node as moved, so a later trunk whose range
					// contains its new global X leaves it alone; nodes already flagged before this
					// pass are also skipped.
					if (element is Node && !element.IsPropertyCustomized)
					{
						Node node = element as Node;
						if (x0 <= node.X && node.X < xF)
						{
							node.IsPropertyCustomized = true;
							x0newPoint = node.X - x0;
							allineamento = node.Y;
							rSys = new Vector3(x0newPoint, allineamento, node.Z);

							// The along-axis offset, the transverse offset Y and the height Z are passed in.
							// Each node is placed relative to the trunk's own origin, then taken
							// into global coordinates.
							rSys = bridgeDefinition.GetCurvaturaCorrezione(trunk.Ro, rSys);

							rSys = referenceSystem.GetVector3InGlobalReferenceSystem(rSys);
							node.Point = rSys;
						}
					}
				}
				// The frame is advanced only between trunks, not after the last one.
				m++;
				if (m < n)
				{
					//Calcolo della traslazione del sistema di riferimento in coordinate globali
					rSys = new Vector3(xF - x0, 0, 0);
					// The normal at the trunk's end, at angle (xF - x0)/Ro, becomes the new e2.
					// The trunk's end point, curved and taken to global coordinates, becomes the
					// new origin, and e1 is rebuilt as e2 × e3, so the next trunk starts where
					// this one ends.
					if (!float.IsInfinity(trunk.Ro))
					{
						beta = rSys.X / trunk.Ro;
						segno = 1;
						NormaleNewPoint = new Vector3((float)(segno * Sin(beta)), (float)(segno * Cos(beta)), 0);
					}
					else
					{
						segno = 1;
						NormaleNewPoint = new Vector3(0, segno, 0); //elemento centrato
					}
					NormaleNewPoint = referenceSystem.GetVector3RotatedToGlobalReferenceSystem(NormaleNewPoint);

					//Costruzione del nuovo sistema di riferimento
					rSys = bridgeDefinition.GetCurvaturaCorrezione(trunk.Ro, rSys);

					I = referenceSystem.GetVector3InGlobalReferenceSystem(rSys);

					referenceSystem.Origin = I;
					referenceSystem.e2 = NormaleNewPoint;
					referenceSystem.e1 = Vector3.Cross(referenceSystem.e2, referenceSystem.e3);
				}
			}
		}

		/// <summary>
		/// Shears one row for the skew and, for edge rows, also slopes the outer face. Ytop and
		/// Ybottom are the edge's Y at heights zTop and zBot, and j1 and j2 bracket the row's new
		/// keys.
		/// </summary>
		private static void ModificaInclinazionePianoVerticaleTimpani(ref SortedList<int, Element> tempSortedElements, int i, int Nt, int j1, int j2, float Ytop, float Ybottom, float zTop, float zBot, float RowWidthTop, float RowWidthBottom, Vector3 normale, float InclinationAngle)
		{
			//Se i è pari al nº di conci nella larghezza oppure è pari a 0 allora è una filarotta di timpani, i vertici di quest'ultimi devono formare
			//un piano verticale
			float Pendenza = (float)Tan(InclinationAngle);

			// In tapered edge rows (Ybottom differs from Ytop), each node is pushed along normale
			// onto the plane through the top edge at zTop and the bottom edge at zBot. P3 differs
			// from P2 only in X, so that plane contains the X direction. Nodes above zTop go to Y
			// = Ytop and nodes below zBot to Y = Ybottom. Example: Ytop 4 at zTop 10 and Ybottom 5
			// at 0 send a node at Z 5 to Y 4.5.
			if (i == 0 || i == Nt - 1)
			{
				Vector3 P1 = new Vector3(0f, Ytop, zTop);
				Vector3 P2 = new Vector3(0f, Ybottom, zBot);
				Vector3 P3 = new Vector3(100f, Ybottom, zBot);
				Vector4 Piano = Operations.GetPlane(P1, P2, P3);
				// (0,1,0,-Y) is the plane Y = constant written as a normal plus an offset.
				Vector4 Piano_bot = new Vector4(0, 1, 0, -Ybottom);
				Vector4 Piano_top = new Vector4(0, 1, 0, -Ytop);

				if (Ybottom != Ytop)
				{
					int pin;
					Vector4 PianoInt;
					for (pin = j1 + 1; pin <= j2; pin++)
					{
						Element item = tempSortedElements[pin];
						if (item is Node)
						{
							Node node = item as Node;
							if (zBot <= node.Z && node.Z <= zTop)
							{
								PianoInt = Piano;
							}
							else if (zBot > node.Z)
							{
								PianoInt = Piano_bot;
							}
							else
							{
								PianoInt = Piano_top;
							}

							// normale has no Z component, so the projection leaves Z unchanged,
							// and the thicknesses below, which read node.Z, do not depend on
							// whether the node has been moved yet.
							Ray RayDirezioneGiaceFilaConci = new Ray(node.Point, normale);
							Vector3 nodo = new Vector3();
							Operations.FindIntersectionRayAndPlane(PianoInt, RayDirezioneGiaceFilaConci, out nodo);
							// After projection the node gets the same shear as any other row: X
							// grows by the projected Y times tan(angle).
							float DeltaY = nodo.Y * Pendenza;
							nodo.X = node.Point.X + DeltaY;
							node.Point = nodo;
						}
						else if (item is Quad)
						{
							Quad quad = item as Quad;
							for (int i2 = 0; i2 < 4; i2++)
							{
								Node node = tempSortedElements[quad.NodeKeys[i2]].GetAs<Node>();
								// Thickness is recomputed for each corner from its height, and
								// only in tapered edge rows.
								quad.Thickness[i2] = Model.wizardBridge.GetQuadThickness(node.Z, zTop, zBot, RowWidthTop, RowWidthBottom);
							}
						}
						else if (item is Vertex)
						{
							Vertex triangle = item as Vertex;
							for (int i3 = 0; i3 < 3; i3++)
							{
								Node node = tempSortedElements[triangle.NodeKeys[i3]].GetAs<Node>();
								triangle.Thickness[i3] = Model.wizardBridge.GetQuadThickness(node.Z, zTop, zBot, RowWidthTop, RowWidthBottom);
							}
						}
					}
				}
				else
				{
					// An edge row without taper gets only the shear.
					for (int i4 = j1 + 1; i4 <= j2; i4++)
					{
						Element item = tempSortedElements[i4];
						if (item is Node)
						{
							Node node = item as Node;
							Vector3 vertice = node.Point;
							float DeltaY = vertice.Y * Pendenza;
							vertice.X += DeltaY;
							node.Point = vertice;
						}
					}
				}
			}
			else
			{
				// Inner rows get X += Y·tan(angle). Example: angle 30° and Y 2 shift X by about
				// 1.155.
				for (int i5 = j1 + 1; i5 <= j2; i5++)
				{
					Element item = tempSortedElements[i5];
					if (item is Node)
					{
						Node node = item as Node;
						Vector3 vertice = node.Point;
						float DeltaY = vertice.Y * Pendenza;
						vertice.X += DeltaY;
						node.Point = vertice;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the normal at every quad and triangle node with the definition's skew normal,
		/// keeping only the side. A negative old Y gives the negated normal; zero or positive Y
		/// gives the normal itself. Line restraints are not touched here.
		/// </summary>
		private static void ModificaPonteInclinato(CancellationToken ct, ref SortedList<int, Element> tempSortedElements)
		{
			Vector3 normale = Model.wizardBridge.GetBridgeDefinition().GetNormal();

			foreach (Element item in tempSortedElements.Values)
			{
				if (item is Quad)
				{
					Quad quadrilateral = item as Quad;
					for (int i = 0; i < 4; i++)
					{
						if (quadrilateral.Normal[i].Y < 0)
						{
							quadrilateral.SetNormal(i, Vector3.Negate(normale));
						}
						else
						{
							quadrilateral.SetNormal(i, normale);
						}
					}
				}
				if (item is Vertex)
				{
					Vertex triangle = item as Vertex;
					for (int i = 0; i < 3; i++)
					{
						if (triangle.Normal[i].Y < 0)
						{
							triangle.SetNormal(i, Vector3.Negate(normale));
						}
						else
						{
							triangle.SetNormal(i, normale);
						}
					}
				}
			}
		}
	}
}
