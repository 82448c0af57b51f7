using MatrixManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.ComputationalElements;
using ModelManagement;
using Objects.Analyses;
using Objects.Loads;
using ResourcesManager;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// classe astratta di oggetto dotato di matrice di rigidezza
    /// </summary>
    public abstract class ComputationalElement : Element
    {
        #region astratti
        /// <summary>
        /// Proprietà che indica quale elemento di un macroelemento è, se è la radice parent componentKey e componentTypepartentKey coincidono.
        /// </summary>
        public Partition partition;
        /// <summary>
        /// This tells whether the element is the root of a macroelement. Subclasses decide this
        /// from partition.
        /// </summary>
        public abstract bool isMacroElement
        {
            get;
        }
        public abstract Objects.ElementStates.BaseObjectStateDBclass state
        { get; }
        #endregion

        #region matrici
        /// <summary>
        /// Matrici di afferenza del modello
        /// </summary>
        public virtual List<AfferenceMatrix> Aff
        {
            get; set;
        }
       
        /// <summary>
        /// Vettore delle forze
        /// </summary>
        public Vector F
        {
            get; set;
        }
        /// <summary>
        /// Vettore di joints
        /// </summary>
        public virtual double[] P//Mappa i Control nodes di questo elemento con il ControlgDL del caso corrente
        {
            get;set;
        }
        /// <summary>
        /// Asssegna eventuali nuovi nodi all'elemento. Seconda l'elemento può richiedere la ricostruzione delle matrici interne, ad es. dei bracci
        /// </summary>
        /// <param name="nodes"></param>
        public virtual bool SetGeometry(List<Node> nodes = null, bool ShowAlert = true, bool SolverCall = false)
        {
            return false;
        }
        /// <summary>
        /// Reset delle matrici di afferenza
        /// </summary>
        public virtual void ResetAff()
        {
        }
        /// <summary>
        /// Copia nella matrice di afferenza l'afferenza dei gradi di libertà
        /// </summary>
        /// <param name="gdl"></param>
        /// <returns>Il numero di gradi di liberta copiati</returns>
        public virtual int ComputeAff(int gdl)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Copia nella matrice di afferenza l'afferenza dei gradi di libertà slaved
        /// </summary>
        /// <param name="gdl"></param>
        /// <returns>Il numero di gradi di liberta copiati</returns>
        public virtual int ComputeAffSlaved(int gdl)
        {
            return 0;
        }
        /// <summary>
        /// Computa la matrice di campata
        /// </summary>
        /// <param name="LS"></param>
        public virtual void AssembleK(LinearSystem LS)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Computa la matrice di smorzamento
        /// </summary>
        /// <param name="LS"></param>
        public virtual void AssembleC(LinearSystem LS)
        {
        }
        /// <summary>
        /// Aggiorna gli spostamenti alle estremità dell'elemento
        /// </summary>
        /// <param name="LS"></param>
        public virtual void UpdateUElem(LinearSystem LS)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Aggiorna lo stato dell'elemento
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="oldState"></param>
        public virtual void UpdateDomain(LinearSystem LS, IntegratorState state)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Calcola le forze interne
        /// </summary>
        public virtual void SetResistingForce()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Calcola le resistenze a partire da un certo Gdl lungo un vettore di forze globali
        /// </summary>
        /// <param name="LS"></param>
        /// <param name="Gdl"></param>
        public virtual void GetResistingForce(LinearSystem LS, int? Gdl = null)
        {
            // Only the single-degree-of-freedom form is handled here. Subclasses that need the
            // full global vector must override this method.
            if (Gdl != null)
            {
                for (int i = 0; i < Aff.Count; i++)
                {
                    for (int j = 0; j < Aff[i].N; j++)
                    {
                        // Read_Gdl returns a 1-based index and Gdl is 0-based, hence the "- 1".
                        // Every entry of every afference matrix that maps to Gdl subtracts F[i]
                        // times its coefficient from the right-hand side, so a degree of freedom
                        // listed twice contributes twice. A null Gdl throws.
                        if (Gdl == Aff[i].Read_Gdl(j) - 1)
                            LS.Sumb((int)Gdl, -F[i] * Aff[i].Read_Alfa(j));
                    }
                }
            }
            else
                throw new NotImplementedException();
        }
        /// <summary>
        /// Restituisce la dimensione corretta del vettore di afferenza (contato 1 per ogni najderGdl)
        /// </summary>
        /// <returns></returns>
        public virtual int GetDimAffTot()
        {
            return 0;
        }
        /// <summary>
        /// Se l'i-esimo grado di libertà è tra i gradi di libertà dell'elemento restituisce true, altrimenti false
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        internal bool ContainsGDL(int i)
        {
            // This matches on the Gdl values stored in the afference matrices, whatever indexing
            // they use, not on a position.
            foreach (AfferenceMatrix item in Aff)
                if (item.Gdl.Contains(i))
                    return true;
            return false;
        }
        /// <summary>
        /// Clear interface properties
        /// </summary>
        public virtual void ClearInterfacesProperties()
        {
            //Method intentionally left empty.
        }

        /// <summary>
        /// Punto di intersezione delle curve possibilmente non coincidenti
        /// </summary>
        public virtual Vector3[,] VInt
        {
            get;set;
        }
        /// <summary>
        /// Restitusice tutti i punti (in 3D) del contorno dell'elemento
        /// </summary>
        /// <returns></returns>
        public virtual Vector3[] GetVInt3D()
        {
            return null;
        }
        /// <summary>
        /// Restitusice tutti i punti (in 2D) del contorno dell'elemento
        /// </summary>
        /// <returns></returns>
        public virtual Vector2[] GetVInt2D()
        {
            return null;
        }
        /// <summary>
        /// Restituisce le molle dell'analisi
        /// </summary>
        /// <returns></returns>
        public Spring[] GetSprings(SpringPurposeEnum purpose)
        {
            Spring spring = null;
            Spring[] sprs = null;
            // TrasversalForce1, TrasversalForce2 and Torsional all wrap the same single spring
            // from GetSpring. A null result means the element has no springs for that purpose, or
            // the purpose is not handled.
            switch (purpose)
            {
                case SpringPurposeEnum.Transversal1:
                    sprs = GetTrasv();
                    break;
                case SpringPurposeEnum.Slid:
                    sprs = GetSlid();
                    break;
                case SpringPurposeEnum.SlidOutOfPlan:
                    sprs = GetSlidOutPlan();
                    break;
                case SpringPurposeEnum.TrasversalForce1:
                    spring = GetSpring();
                    if (spring != null)
                        sprs = new Spring[] { spring };
                    break;
                case SpringPurposeEnum.TrasversalForce2:
                    spring = GetSpring();
                    if (spring != null)
                        sprs = new Spring[] { spring };
                    break;
                case SpringPurposeEnum.cls_core:
                    sprs = GetFiberClsCore();
                    break;
                case SpringPurposeEnum.cls_cover:
                    sprs = GetFiberClsCover();
                    break;
                case SpringPurposeEnum.steel_bars:
                    sprs = GetFiberSteel();
                    break;
                case SpringPurposeEnum.Torsional:
                    spring = GetSpring();
                    if (spring != null)
                        sprs = new Spring[] { spring };
                    break;
            }
            return sprs;
        }
        /// <summary>
        /// Ritorna il numero di molle per gli elementi che le hanno
        /// </summary>
        /// <param name="purpose"></param>
        /// <returns></returns>
        public int GetNumberOfSprings(SpringPurposeEnum purpose)
        {
            // A null spring array counts as zero springs.
            Spring[] springs = GetSprings(purpose);
            if (springs != null)
                return springs.Length;
            return 0;
        }
        /// <summary>
        /// Molla unica
        /// </summary>
        /// <returns></returns>
        public virtual Spring GetSpring()
        {
            return null;
        }
        /// <summary>
        /// Restituisce le molle trasversali dell'analisi se ne esistono
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetTrasv()
        {
            return null;
        }
        /// <summary>
        /// Restituisce le molle di slittamento dell'analisi se ne esistono
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetSlid()
        {
            return null;
        }
        /// <summary>
        /// Restituisce le molle di slittamento fuori piano dell'analisi se ne esistono
        /// </summary>
        /// <returns></returns>
        public virtual Spring[] GetSlidOutPlan()
        {
            return null;
        }

        public virtual Spring[] GetTrasvCls()
        {
            return null;
        }

        public virtual Spring[] GetTrasvSteel()
        {
            return null;
        }

        public virtual Spring GetTorsional()
        {
            return null;
        }
        /// <summary>
        /// Imposta il peso dell'elemento negli spostamenti dei vincoli
        /// </summary>
        /// <param name="CombCoeffGravity"></param>
        public virtual void SetGravityLoads(CombinationCoefficientData CombCoeffGravity)
        {
          //Method intentionally left empty.
        }
        /// <summary>
        /// Spostamento massimo dell'elemento
        /// </summary>
        /// <returns></returns>
        public virtual double MaxU()
        {
            return 0;
        }
        /// <summary>
        /// Calcola da quali nodi è influenzata la ricerca dello spostamento massimo
        /// </summary>
        /// <param name="U"></param>
        /// <param name="gdl"></param>
        /// <returns></returns>
        public virtual bool CheckDofForMaxDisplacement(double U, int i, Vector3 dir)
        {
            return true;
        }
        /// <summary>
        /// Calcola la matrice di smorzamento
        /// </summary>
        /// <param name="alfa"></param>
        public virtual void ComputeK(double alfa)
        {
            throw new NotImplementedException();
        }

        
        #endregion

        #region tensione
        /// <summary>
        /// Setta per un certo lato il tensore dell'elemento
        /// </summary>
        /// <param name="Interface1">Lato da computare</param>
        /// <param name="p1">Coordinate in coord. intr successivamente in coord. nat</param>
        /// <param name="T1">Tensore in coord. intr. locali</param>
        /// <param name="i1">Interfaccia connessa discretizzata</param>
        /// <param name="SignTau">Segno del taglio in accordo con il senso di riferimento del reticolo</param>
        /// <param name="ResponseType">Tipo di risposta</param>
        internal void SetTensorOnEdge(int Interface1,ref Vector3[] p1, ref Matrix[] T1, 
            ref Interface i1,float SignTau,ResponseTypeEnum ResponseType)
        {
            ComputationalElement elem = this;
            Collections Cc = Model.GetIstance().Collections;
            i1 = null;
            // For each sample point, every interface and spring cell on the edge is searched. The
            // last cell containing the point sets the tensor, and T1 entries with no containing
            // cell are left unchanged. i1 stays null when nothing matches.
            if (elem.GetInterfaces()[Interface1].Count() > 0)
            {
                for (int i = 0; i < p1.Count(); i++)
                {
                    foreach (int j in elem.GetInterfaces()[Interface1])
                    {
                        Interface ii = Cc.Interfaces.Get(j);
                        for (int col = 0; col < ii.Ncol; col++)
                            for (int row = 0; row < ii.Nrow; row++)
                            {
                                int ni = ii.idx(row, col);
                                if (Operations.puntoInternoAPoligono(ii.GetSpringCoordinate(ni), p1[i], -1))
                                {
                                    // The out-of-plane spring index depends on the point, while
                                    // the longitudinal spring is always index 0.
                                    int indplanout = ii.GetIndSlidOutPlane(p1[i]);
                                    T1[i] = ii.GetTensorMap(Cc,
                                        ii.Trasv_1[ni],
                                        ii.Slid[0],
                                        ii.SlidOutPlan[indplanout], SignTau, ResponseType);
                                    i1 = ii;
                                }
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Rapporto tra i valori della risposta media forza sul modulo a taglio gk
        /// </summary>
        /// <returns></returns>
        internal float GetValueForColorMapSigma()
        {
            // This assumes the element is a Quad with four interface lists. Otherwise Q is null
            // and the loop below fails.
            Quad Q = this as Quad;

            Collections Cc = Model.GetIstance().Collections;
            //calcolo se la Q è bagnata nelle facce dei suoi 4 edges
            Interface i1;
            float[] val = new float[4];
            for (int i = 0; i < 4; i++)
            {
                float num = 0;
                float den = 0;
                foreach (int j in Q.Interfaces[i])
                {
                    if (Model.GetIstance().Collections.Interfaces.Collection.ContainsKey(j))
                    {
                        i1 = Model.GetIstance().Collections.Interfaces.Get(j).GetAs<Interface>();
                        den += i1.Area();
                        // Every interface on the edge adds its area to the denominator. Only
                        // interfaces whose parent is this element add their Y force to the
                        // numerator, so the result is the element's force spread over the whole
                        // edge area.
                        if ((i1.ParentTypeElement1 == TypeElem && i1.ParentElementKey1 == Key) ||
                            (i1.ParentTypeElement2 == TypeElem && i1.ParentElementKey2 == Key))
                        {
                            num += i1.Status.Forces.Y;
                        }
                    }
                }
                if (den > 0)
                    val[i] = num / den;
            }
            // Opposite edges are averaged and the two averages are added. For val = {2, 0, 4, 0}:
            // (2 + 4) / 2 + (0 + 0) / 2 = 3. An edge with no interfaces, or with zero total area,
            // keeps 0 and still counts in its pair's average.
            return (val[0] + val[2]) / 2 + (val[1] + val[3]) / 2;
        }
        /// <summary>
        ///  Calcolo del tensore in una mappa tenendo conto dei bordi
        /// </summary>
        /// <param name="N"></param>
        /// <param name="M"></param>
        /// <param name="vectemp"></param>
        /// <param name="Interface1"></param>
        /// <param name="Interface2"></param>
        /// <param name="Interface3"></param>
        /// <param name="Interface4"></param>
        /// <param name="Interface5"></param>
        /// <param name="tipoFace"></param>
        /// <param name="reorder"></param>
        /// <returns></returns>
        internal float[] GetValueForColorMapTextureTensor(int N, int M, Vector3[] vectemp,
            int Interface1, int Interface2, int Interface3, int Interface4, int Interface5, int tipoFace, bool reorder)
        {
            ComputationalElement elem = this;
            int i, j;
            ResponseTypeEnum RT = ModelDrawer.ResponseType;
            float[] values = new float[N * M];
            Interface i1, i2, i3, i4, i5 = null;
            i5 = i4 = i3 = i2 = i1 = null;
            Matrix R, Rt;
            R = new Matrix();
            Rt = new Matrix();
            Vector3[] p1 = null;
            Vector3[] p2 = null;
            Vector3[] p3 = null;
            Vector3[] p4 = null;
            Vector3[] p5 = null;
            Matrix[] T1 = null;
            Matrix[] T2 = null;
            Matrix[] T3 = null;
            Matrix[] T4 = null;
            Matrix[] T5 = null;
            elem.GetTensorPrepare(N, M, vectemp, Interface1, Interface2, Interface3,
                Interface4, Interface5, tipoFace, RT, out i1, out i2, out i3, out i4, out i5,
                out p1, out p2, out p3, out p4, out p5, out T1, out T2, out T3, out T4, out T5, out R, out Rt);
            for (i = 0; i < N; i++)
                for (j = 0; j < M; j++)
                {
                    // This maps grid indices onto natural coordinates in [-1, 1]. With M = 5 and j
                    // = 1: 1 * 2 / 4 - 1 = -0.5. N and M must both be at least 2, otherwise the
                    // division by (M - 1) or (N - 1) is by zero.
                    Vector3 point = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(new Vector2((float)j * 2 / (M - 1) - 1, (float)i * 2 / (N - 1) - 1), vectemp);
                    if (i5 != null)
                    {
                        p5[0] = point;
                        Operations.SetZeroMatrix3D(ref T5[0]);
                        elem.SetTensorOnEdge(Interface5, ref p5, ref T5, ref i5, 1, RT);
                        if (i5 != null)
                        {
                            R = i5.ReferenceSystem.GetRotationMatrix();
                            T5[0] = R * T5[0] * Rt;
                        }
                        else
                        {
                            if (T5 == null) T5 = new Matrix[1];
                            Operations.SetZeroMatrix3D(ref T5[0]);
                        }
                    }
                    else
                    {
                        if (T5 == null) T5 = new Matrix[1];
                        Operations.SetZeroMatrix3D(ref T5[0]);
                    }
                    // The reorder layout only defines the four corners of a 2 x 2 grid. For larger
                    // grids, reorder must be false.
                    int c = GetOrder(reorder, j, i, M);
                    // tipoFace 1 shifts the edge roles by one (2, 3, 4, 1). That variant writes
                    // row-major directly and ignores reorder. Any other tipoFace leaves the value
                    // at 0.
                    if (tipoFace == 0)
                        values[c] = GetValueByInterpolation(i1, i2, i3, i4, T1[j], T2[i], T3[j], T4[i], T5[0], p1[j], p2[i], p3[j], p4[i], point, ModelDrawer.ResponseType);
                    else if (tipoFace == 1)
                        values[i * M + j] = GetValueByInterpolation(i2, i3, i4, i1, T2[i], T3[j], T4[i], T1[j], T5[0], p2[i], p3[j], p4[i], p1[j], point, ModelDrawer.ResponseType);
                }
            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;
            T1 = null;
            T2 = null;
            T3 = null;
            T4 = null;
            return values;
        }
        /// <summary>
        /// Restituisce P1,p2,p3,p4 e p5 e T1,T2,T3,T4 e T5 e R
        /// </summary>
        /// <param name="N"></param>
        /// <param name="M"></param>
        /// <param name="vectemp"></param>
        /// <param name="Interface1"></param>
        /// <param name="Interface2"></param>
        /// <param name="Interface3"></param>
        /// <param name="Interface4"></param>
        /// <param name="Interface5"></param>
        /// <param name="tipoFace"></param>
        /// <param name="ResponseType"></param>
        /// <param name="i1"></param>
        /// <param name="i2"></param>
        /// <param name="i3"></param>
        /// <param name="i4"></param>
        /// <param name="i5"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <param name="T1"></param>
        /// <param name="T2"></param>
        /// <param name="T3"></param>
        /// <param name="T4"></param>
        /// <param name="T5"></param>
        /// <param name="R"></param>
        /// <param name="Rt"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        protected void GetTensorPrepare(int N, int M, Vector3[] vectemp,
            int Interface1, int Interface2, int Interface3, int Interface4, int Interface5, int tipoFace, ResponseTypeEnum ResponseType,
            out Interface i1, out Interface i2, out Interface i3, out Interface i4, out Interface i5, out Vector3[] p1, out Vector3[] p2, out Vector3[] p3, out Vector3[] p4, out Vector3[] p5,
            out Matrix[] T1, out Matrix[] T2, out Matrix[] T3, out Matrix[] T4, out Matrix[] T5, out Matrix R, out Matrix Rt,
            float? u = null, float? v = null)
        {
            ComputationalElement elem = this;
            Collections Cc = Model.GetIstance().Collections;
            int i, j;
            ReferenceSystem[] Rsys = new ReferenceSystem[4];
            //Estremi dei segmenti
            Vector2[] P1, P2, P3, P4;
            i5 = i4 = i3 = i2 = i1 = null;
            R = new Matrix();
            Rt = new Matrix();
            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;
            p5 = null;
            T1 = null;
            T2 = null;
            T3 = null;
            T4 = null;
            T5 = null;
            // The edge sample arrays are sized to the grid. Edges 1 and 3 run along u and have M
            // points; edges 2 and 4 run along v and have N points.
            P1 = new Vector2[M];
            P2 = new Vector2[N];
            P3 = new Vector2[M];
            P4 = new Vector2[N];
            for (j = 0; j < M; j++)
            {
                // Edge 1 is the v = -1 side and edge 3 is the v = +1 side, sharing the same u
                // samples so that index j on both lies on one vertical line.
                P1[j].X = (float)j * 2 / (M - 1) - 1; P1[j].Y = -1;
                P3[j].X = P1[j].X; P3[j].Y = 1;
            }
            for (i = 0; i < N; i++)
            {
                // Edge 2 is the u = +1 side and edge 4 is the u = -1 side, sharing v samples so
                // that index i pairs them horizontally.
                P2[i].X = 1; P2[i].Y = (float)i * 2 / (N - 1) - 1;
                P4[i].X = -1; P4[i].Y = P2[i].Y;
            }

            // When a single point is requested, sample 1 of each edge is moved onto the point's
            // projection. The caller must then use N = M = 3 and read index 1.
            if (u != null && v != null)
            {
                P1[1].X = (float)u; P1[1].Y = -1;
                P3[1].X = P1[1].X; P3[1].Y = 1;
                P2[1].X = 1; P2[1].Y = (float)v;
                P4[1].X = -1; P4[1].Y = P2[1].Y;
            }
            //Trasformo le coordinate in coordinate globali
            p1 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(P1, vectemp);
            p2 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(P2, vectemp);
            p3 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(P3, vectemp);
            p4 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(P4, vectemp);
            P1 = null; P2 = null; P3 = null; P4 = null;
            i4 = null;
            i5 = i4 = i3 = i2 = i1 = null;
            // Only the first interface listed on each edge supplies the reference system and the
            // shear sign. Any further interfaces are used only when searching for sample points.
            if (elem.GetInterfaces()[Interface1].Count > 0)
                i1 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface1].First()).GetAs<Interface>();
            if (elem.GetInterfaces()[Interface2].Count > 0)
                i2 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface2].First()).GetAs<Interface>();
            if (elem.GetInterfaces()[Interface3].Count > 0)
                i3 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface3].First()).GetAs<Interface>();
            if (elem.GetInterfaces()[Interface4].Count > 0)
                i4 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface4].First()).GetAs<Interface>();
            float Sign1 = 1;
            //Segno del taglio 1
            if (i1 != null && i3 != null)
                if (Vector3.Dot(i1.ReferenceSystemE1, i3.ReferenceSystemE1) < 0)
                    Sign1 = -1;
            float Sign2 = 1;
            //Segno del taglio 2
            if (i2 != null && i4 != null)
                if (Vector3.Dot(i2.ReferenceSystemE1, i4.ReferenceSystemE1) < 0)
                    Sign2 = -1;
            // The interfaces are cleared again so that SetTensorOnEdge sets each one only when a
            // spring polygon actually contains a sample point. From here on, a null iN means no
            // data on that edge.
            i4 = null;
            i5 = i4 = i3 = i2 = i1 = null;
            T1 = new Matrix[M];
            T2 = new Matrix[N];
            T3 = new Matrix[M];
            T4 = new Matrix[N];
            //Recupero i 4 tensori lato
            elem.SetTensorOnEdge(Interface1, ref p1, ref T1, ref i1, Sign1, ResponseType);
            elem.SetTensorOnEdge(Interface2, ref p2, ref T2, ref i2, Sign2, ResponseType);
            elem.SetTensorOnEdge(Interface3, ref p3, ref T3, ref i3, 1, ResponseType);
            elem.SetTensorOnEdge(Interface4, ref p4, ref T4, ref i4, 1, ResponseType);
            //recupero l'eventuale tensore sulla faccia (con le giuste rotazioni)
            Vector3 P;
            if (Interface5 >= 0)
            {
                ReferenceSystem refsys = null;
                if (elem.GetInterfaces()[Interface5].Count > 0)
                {
                    i5 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface5].First()).GetAs<Interface>();
                    refsys = i5.ReferenceSystem;
                }
                // An edge with no interface of its own borrows the face's reference system. If
                // there is no face interface either, the entry stays null and no face contribution
                // or rotation is applied to that edge.
                Rsys[0] = i1 != null ? i1.ReferenceSystem : refsys;
                Rsys[1] = i2 != null ? i2.ReferenceSystem : refsys;
                Rsys[2] = i3 != null ? i3.ReferenceSystem : refsys;
                Rsys[3] = i4 != null ? i4.ReferenceSystem : refsys;
                // The face stresses are added in each edge's own local axes. This must happen
                // before the rotation to global axes below.
                elem.AddTensorOnEdge(Interface5, ref p1, ref T1, Rsys[0], 1);
                elem.AddTensorOnEdge(Interface5, ref p2, ref T2, Rsys[1], 1);
                elem.AddTensorOnEdge(Interface5, ref p3, ref T3, Rsys[2], 1);
                elem.AddTensorOnEdge(Interface5, ref p4, ref T4, Rsys[3], 1);
            }
            // The normal stress M22, interpolated from the two perpendicular edges, is added to
            // this edge's M11 and M33. Each term is weighted by how closely the edge direction
            // lines up with e1 or e3. This step is skipped when Interface1 and Interface2
            // coincide.
            if (i1 != null) //lato 1
                if (i2 != null || i4 != null)
                    if (Interface2 != Interface1)
                    {
                        P = p1.Last() - p1.First();
                        P.Normalize();
                        i = 0;
                        for (j = 0; j < M; j++)
                        {
                            float A = GetTensorByInterpolation(T2[i], T4[i], p2[i], p4[i], p1[j]).M22;
                            T1[j].M11 += A * DotAbs(P, i1.ReferenceSystem.e1);
                            T1[j].M33 += A * DotAbs(P, i1.ReferenceSystem.e3);
                        }
                    }

            if (i2 != null) //lato 2
                if (i3 != null || i1 != null)
                    if (Interface2 != Interface1)
                    {
                        P = p2.Last() - p2.First();
                        P.Normalize();
                        // Edges 1 and 3 are read at index M - 1 because that column is the one
                        // lying on edge 2.
                        j = M - 1;
                        for (i = 0; i < N; i++)
                        {
                            float A = GetTensorByInterpolation(T1[j], T3[j], p1[j], p3[j], p2[i]).M22;
                            T2[i].M11 += A * DotAbs(P, i2.ReferenceSystem.e1);
                            T2[i].M33 += A * DotAbs(P, i2.ReferenceSystem.e3);
                        }
                    }

            if (i3 != null) //lato 3
                if (i2 != null || i4 != null)
                    if (Interface2 != Interface1)
                    {
                        P = p3.Last() - p3.First();
                        P.Normalize();
                        // Index N - 1 selects the row of edges 2 and 4 that lies on edge 3.
                        i = N - 1;
                        for (j = 0; j < M; j++)
                        {
                            float A = GetTensorByInterpolation(T2[i], T4[i], p2[i], p4[i], p3[j]).M22;
                            T3[j].M11 += A * DotAbs(P, i3.ReferenceSystem.e1);
                            T3[j].M33 += A * DotAbs(P, i3.ReferenceSystem.e3);
                        }
                    }

            if (i4 != null)//lato 4
                if (i3 != null || i1 != null)
                    if (Interface2 != Interface1)
                    {
                        P = p4.Last() - p4.First();
                        P.Normalize();
                        // Index 0 selects the column of edges 1 and 3 that lies on edge 4.
                        j = 0;
                        for (i = 0; i < N; i++)
                        {
                            float A = GetTensorByInterpolation(T1[j], T3[j], p1[j], p3[j], p4[i]).M22;
                            T4[i].M11 += A * DotAbs(P, i4.ReferenceSystem.e1);
                            T4[i].M33 += A * DotAbs(P, i4.ReferenceSystem.e3);
                        }
                    }
            //un solo lato completato causa sfitto sugli altri, quindi lo completo su tutti
            if (i1 == null && i5 != null)//lato 1
                elem.SetTensorOnEdge(Interface5, ref p1, ref T1, ref i5, 1, ResponseType);
            if (i2 == null && i5 != null)//lato 2
                elem.SetTensorOnEdge(Interface5, ref p2, ref T2, ref i5, 1, ResponseType);
            if (i3 == null && i5 != null)//lato 3
                elem.SetTensorOnEdge(Interface5, ref p3, ref T3, ref i5, 1, ResponseType);
            if (i4 == null && i5 != null)//lato 4
                elem.SetTensorOnEdge(Interface5, ref p4, ref T4, ref i5, 1, ResponseType);
            //Uso la rotazione
            if (Rsys[0] != null)
            {
                R = Rsys[0].GetRotationMatrix();
                Rt = Matrix.Transpose(R);
                for (j = 0; j < M; j++) T1[j] = R * T1[j] * Rt;
            }
            if (Rsys[1] != null)
            {
                R = Rsys[1].GetRotationMatrix();
                Rt = Matrix.Transpose(R);
                for (i = 0; i < N; i++) T2[i] = R * T2[i] * Rt;
            }
            if (Rsys[2] != null)
            {
                R = Rsys[2].GetRotationMatrix();
                Rt = Matrix.Transpose(R);
                for (j = 0; j < M; j++) T3[j] = R * T3[j] * Rt;
            }
            if (Rsys[3] != null)
            {
                R = Rsys[3].GetRotationMatrix();
                Rt = Matrix.Transpose(R);
                for (i = 0; i < N; i++) T4[i] = R * T4[i] * Rt;
            }
            //Estrapolo i tensori pr i lati mancanti
            if (i1 == null)
            {
                if (i2 != null || i4 != null)//lato 1
                {
                    i = 0;
                    for (j = 0; j < M; j++)
                        T1[j] = GetTensorByInterpolation(T2[i], T4[i], p2[i], p4[i], p1[j]);
                }
            }
            if (i2 == null)
            {
                if (i3 != null || i1 != null)//2
                {
                    j = M - 1;
                    for (i = 0; i < N; i++)
                        T2[i] = GetTensorByInterpolation(T1[j], T3[j], p1[j], p3[j], p2[i]);
                }
            }
            if (i3 == null)
            {
                if (i2 != null || i4 != null) //3
                {
                    i = N - 1;
                    for (j = 0; j < M; j++)
                        T3[j] = GetTensorByInterpolation(T2[i], T4[i], p2[i], p4[i], p3[j]);
                }
            }
            if (i4 == null)
            {
                if (i3 != null || i1 != null)//4
                {
                    j = 0;
                    for (i = 0; i < N; i++)
                        T4[i] = GetTensorByInterpolation(T1[j], T3[j], p1[j], p3[j], p4[i]);
                }
            }
            // T5 is handed back as a zero tensor. R and Rt are left set to the face rotation so
            // the caller can rotate a face tensor sampled later.
            if (Interface5 >= 0)
            {
                p5 = new Vector3[1];
                T5 = new Matrix[1];
                T5[0] = new Matrix();
                if (elem.GetInterfaces()[Interface5].Count > 0)
                {
                    i5 = Cc.Interfaces.Get(elem.GetInterfaces()[Interface5].First()).GetAs<Interface>();
                    R = i5.ReferenceSystem.GetRotationMatrix();
                    Rt = Matrix.Transpose(R);
                }
                else
                {
                    // With no face interface, R and Rt become default matrices, and callers apply
                    // no face rotation.
                    i5 = null;
                    R = new Matrix();
                    Rt = new Matrix();
                }
            }
        }
        /// <summary>
        /// With reorder, the four corners are numbered clockwise. Otherwise the index is row-major,
        /// with j as the row and M as the row length.
        /// </summary>
        protected static int GetOrder(bool reorder, int i, int j, int M)
        {
            int res = 0;
            if (reorder)
            {
                ///Riordina come 1  2    quando le sue ordinate nel piano sono (1,0),(2,0),(2,1),(1,1)
                ///               4  3
                if (i == 0 && j == 0)
                    res = 0;
                else if (i == 1 && j == 0)
                    res = 1;
                else if (i == 1 && j == 1)
                    res = 2;
                else if (i == 0 && j == 1)
                    res = 3;
            }
            else
                res = j * M + i;
            return res;
        }
        /// <summary>
        /// Restituisce per una mappa di sforzi in coord naturali, il valore dello scalare tenendo conto dell'interpolazione tra lati, il valor emassimo è il più conservativo
        /// Ovviamente per i quad funziona meglio di per i tris, sopratutto quando hanno 3 lati in comune con il quad
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="v4"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        internal static float GetValueByInterpolation(float v1, float v2, float v3, float v4, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, Vector3 p)
        {
            float value = 0;
            // This overload reads the global ModelDrawer.ResponseType, not a parameter. All Sigma
            // types fall through and return 0.
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.tau13:
                    // This is linear interpolation between opposite edges by distance ratio.
                    // Rounding the ratio to 8 decimals damps float noise near the edges. Example:
                    // v1 = 2, v3 = 6 at a ratio of 0.25 gives 3.
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    break;
                case ResponseTypeEnum.tau12:
                    value = v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    break;
                case ResponseTypeEnum.psi13:
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    break;
                case ResponseTypeEnum.psi12:
                    value = v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    break;
                case ResponseTypeEnum.psi13_psi12:
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    value += v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    // Combined and compression or tension values are clamped so they never go
                    // below 0.
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.psiCompr13:
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.psiCompr12:
                    value = v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.psiTrazione13:
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.psiTrazione12:
                    value = v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.psiTrazione13_psiTrazione12:
                    value = v1 + (v3 - v1) * (float)Math.Round((p - p1).Length() / (p3 - p1).Length(), 8);
                    value += v2 + (v4 - v2) * (float)Math.Round((p - p2).Length() / (p4 - p2).Length(), 8);
                    if (value < 0) value = 0;
                    break;
                case ResponseTypeEnum.Sigma11:
                    break;
                case ResponseTypeEnum.Sigma22:
                    break;
                case ResponseTypeEnum.Sigma33:
                    break;
                case ResponseTypeEnum.Sigma12:
                    break;
                case ResponseTypeEnum.Sigma13:
                    break;
                case ResponseTypeEnum.Sigma23:
                    break;
                case ResponseTypeEnum.MapMainTensileStress:
                    break;
                case ResponseTypeEnum.MapMainCompressiveStress:
                    break;
            }

            return value;
        }
        /// <summary>
        /// Restitusice il valore del tensore dipendentemente dall'interpolazioen del tensore sui lati
        /// </summary>
        /// <param name="i1"></param>
        /// <param name="i2"></param>
        /// <param name="i3"></param>
        /// <param name="i4"></param>
        /// <param name="T1"></param>
        /// <param name="T2"></param>
        /// <param name="T3"></param>
        /// <param name="T4"></param>
        /// <param name="T5"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p"></param>
        /// <param name="ResponseType"></param>
        /// <returns></returns>
        internal static float GetValueByInterpolation(Interface i1, Interface i2, Interface i3, Interface i4, Matrix T1, Matrix T2, Matrix T3, Matrix T4, Matrix? T5
            ,Vector3 p1,Vector3 p2,Vector3 p3, Vector3 p4,Vector3 p,ResponseTypeEnum ResponseType)
        {
            Matrix T;
            float d_p1 = (p - p1).Length();
            float d_p2 = (p - p2).Length();
            float d_p3 = (p - p3).Length();
            float d_p4 = (p - p4).Length();
            float s = 0;
            // When the point lies on no edge sample, the result is an inverse-distance weighted
            // mean of the available edge tensors. Example: distances 1 and 3 give weights 1 and
            // 1/3, so T = (T1 + T3 / 3) / (4 / 3) = 0.75 T1 + 0.25 T3. Null interfaces are
            // skipped. If all of them are null, T stays zero.
            if ((d_p1 * d_p2 * d_p3 * d_p4) != 0)
            {
                T = new Matrix();
                if (i1 != null)
                {
                    T += T1 / d_p1;
                    s += 1 / d_p1;
                }
                if (i2 != null)
                {
                    T += T2 / d_p2;
                    s += 1 / d_p2;
                }
                if (i3 != null)
                {
                    T += T3 / d_p3;
                    s += 1 / d_p3;
                }
                if (i4 != null)
                {
                    T += T4 / d_p4;
                    s += 1 / d_p4;
                }
                if (s != 0) T /= s;
            }
            else if (d_p1 == 0 && d_p4 == 0)
                T = (T1 + T4) * 0.5f;
            else if (d_p1 == 0 && d_p2 == 0)
                T = (T1 + T2) * 0.5f;
            else if (d_p3 == 0 && d_p2 == 0)
                T = (T3 + T2) * 0.5f;
            else if (d_p3 == 0 && d_p4 == 0)
                T = (T3 + T4) * 0.5f;
            else if (d_p1 == 0)
                T = T1;
            else if (d_p2 == 0)
                T = T2;
            else if (d_p3 == 0)
                T = T3;
            else if (d_p4 == 0)
                T = T4;
            else T = new Matrix();
            // The face tensor is added on top of the edge interpolation, not blended with it.
            if (T5 != null) T += T5.Value;

            return GetValueFromTensor(ref T, ResponseType);
        }
        /// <summary>
        /// Trasforma le tensioni in gradi di libertà e poi li somma al lato in questione
        /// </summary>
        /// <param name="Interface5"></param>
        /// <param name="p1"></param>
        /// <param name="T1"></param>
        /// <param name="R1"></param>
        /// <param name="SignTau"></param>
        internal void AddTensorOnEdge(int Interface5, ref Vector3[] p1, ref Matrix[] T1, ReferenceSystem R1,float SignTau)
        {
            ComputationalElement elem = this;
            Collections Cc = Model.GetIstance().Collections;
            // With no reference system the face stresses cannot be expressed in edge axes, so the
            // edge is left as it is.
            if (R1 == null) return;
            if (elem.GetInterfaces()[Interface5].Count() > 0)
            {
                (p1.Last() - p1.First()).Normalize();
                for (int i = 0; i < p1.Count(); i++)
                {
                    bool found = false;
                    foreach (int j in elem.GetInterfaces()[Interface5])
                    {
                        Interface ii = Cc.Interfaces.Get(j).GetAs<Interface>();
                        // Unlike SetTensorOnEdge, the search stops at the first containing cell.
                        // This way each sample point receives the face contribution only once.
                        for (int col = 0; col < ii.Ncol && !found; col++)
                            for (int row = 0; row < ii.Nrow && !found; row++)
                            {
                                int ni = ii.idx(row, col);
                                if (Operations.puntoInternoAPoligono(ii.GetSpringCoordinate(ni), p1[i], -1))
                                {
                                    int indplanout = ii.GetIndSlidOutPlane(p1[i]);
                                    ii.AddTensorMap(Cc,
                                        ii.Trasv_1[ni],
                                        ii.Slid[0], 
                                        ii.SlidOutPlan[indplanout],SignTau, ref T1[i],R1);
                                    found = true;
                                }
                            }
                        if (found)
                            break;
                    }
                }
            }
        }

        private static Matrix GetTensorByInterpolation(Matrix T1, Matrix T2, Vector3 p1, Vector3 p2, Vector3 p)
        {
            Matrix val;
            float d_p1 = (p - p1).Length();
            float d_p2 = (p - p2).Length();
            // Within node tolerance, the nearer sample is taken as it is. Otherwise this is the
            // inverse-distance mean of the two samples. For d = 1 and 3: 0.75 T1 + 0.25 T2.
            if (d_p1 < Operations.ToleranceNode) val = T1;
            else if (d_p2 < Operations.ToleranceNode) val = T2;
            else if ((d_p1 * d_p2) != 0)
                val = (T1 / d_p1 + T2 / d_p2) / (1 / d_p1 + 1 / d_p2);
            else val = new Matrix();
            return val;
        }
        /// <summary>
        /// Restitisce il valore desiderato all'interno un preciso tensore
        /// </summary>
        /// <param name="T"></param>
        /// <param name="ResponseType"></param>
        /// <returns></returns>
        internal static float GetValueFromTensor(ref Matrix T,ResponseTypeEnum ResponseType)
        {
            float[] val;
            float value = 0;
            // Response types not listed here return 0.
            switch (ResponseType)
            {
                case ResponseTypeEnum.Sigma11:
                    value = T.M11;
                    break;
                case ResponseTypeEnum.Sigma22:
                    value = T.M22;
                    break;
                case ResponseTypeEnum.Sigma33:
                    value = T.M33;
                    break;
                case ResponseTypeEnum.Sigma12:
                    value = T.M12;
                    break;
                case ResponseTypeEnum.Sigma13:
                    value = T.M13;
                    break;
                case ResponseTypeEnum.Sigma23:
                    value = T.M23;
                    break;
                case ResponseTypeEnum.VonMisesStress:
                    // This is the von Mises equivalent stress, built from the normal and shear
                    // components of the symmetric tensor.
                    value = (float)Math.Sqrt(T.M11* T.M11+ T.M22* T.M22+ T.M33* T.M33- T.M11* T.M22- T.M11* T.M33- T.M22* T.M33
                        +3*(T.M12* T.M12+ T.M23* T.M23+ T.M13* T.M13));
                    break;
                case ResponseTypeEnum.MapMainCompressiveStress:
                    Operations.GetEigenvalues(T, out val);
                    value = val.Min();
                    // The main compressive stress reports only compression, so a positive minimum is shown as 0.
                    if (value > 0) value = 0;
                    break;
                case ResponseTypeEnum.MapMainTensileStress:
                    Operations.GetEigenvalues(T, out val);
                    value = val.Max();
                    // The main tensile stress reports only tension, so a negative maximum is shown as 0.
                    if (value < 0) value = 0;
                    break;
            }
            return value;
        }
        /// <summary>
        /// Tensione in un punto 
        /// </summary>
        /// <param name="vectemp"></param>
        /// <param name="Interface1"></param>
        /// <param name="Interface2"></param>
        /// <param name="Interface3"></param>
        /// <param name="Interface4"></param>
        /// <param name="Interface5"></param>
        /// <param name="tipoFace"></param>
        /// <param name="p"></param>
        /// <param name="ResponseType"></param>
        /// <returns></returns>
        internal float GetValueForColorMapTextureTensor(Vector3[] vectemp, 
            int Interface1, int Interface2, int Interface3, int Interface4, int Interface5, int tipoFace, Vector3 p,ResponseTypeEnum ResponseType)
        {
            ComputationalElement elem = this;
            float u;
            float v;
            // The point is turned into intrinsic u and v so that GetTensorPrepare can place sample
            // 1 of each edge on the point's projections.
            Operations.GetIntrinsecCoordinates(out u, out v, vectemp, p);//qui alleggerisco il calcolo grazie al precedente
            // A 3 x 3 grid is used so that index 1 holds the inserted u and v samples, while
            // indices 0 and 2 stay on the corners.
            int M = 3;
            int N = 3;
            int j = 1;
            int i = 1;
            float value = 0;
            Interface i1, i2, i3, i4, i5 = null;
            i5 = i4 = i3 = i2 = i1 = null;
            Matrix R, Rt;
            R = new Matrix();
            Rt = new Matrix();
            Vector3[] p1 = null;
            Vector3[] p2 = null;
            Vector3[] p3 = null;
            Vector3[] p4 = null;
            Vector3[] p5 = null;
            Matrix[] T1 = null;
            Matrix[] T2 = null;
            Matrix[] T3 = null;
            Matrix[] T4 = null;
            Matrix[] T5 = null;
            elem.GetTensorPrepare(M, N, vectemp, Interface1, Interface2, Interface3,
                Interface4, Interface5, tipoFace, ResponseType, out i1, out i2, out i3, out i4, out i5,
                out p1, out p2, out p3, out p4, out p5, out T1, out T2, out T3, out T4, out T5,
                out R, out Rt, u, v);
            if (i5 != null)
            {
                p5[0] = p;
                Operations.SetZeroMatrix3D(ref T5[0]);
                elem.SetTensorOnEdge(Interface5, ref p5, ref T5, ref i5, 1, ResponseType);
                T5[0] = R * T5[0] * Rt;
            }
            else
            {
                if (T5 == null) T5 = new Matrix[1];
                Operations.SetZeroMatrix3D(ref T5[0]);
            }
            if (tipoFace == 0)
                value = GetValueByInterpolation(i1, i2, i3, i4, T1[j], T2[i], T3[j], T4[i], T5[0], p1[j], p2[i], p3[j], p4[i], p, ResponseType);
            else if (tipoFace == 1)
                value = GetValueByInterpolation(i2, i3, i4, i1, T2[i], T3[j], T4[i], T1[j], T5[0], p2[i], p3[j], p4[i], p1[j], p, ResponseType);

            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;
            T1 = null;
            T2 = null;
            T3 = null;
            T4 = null;
            return value;
        }
        /// <summary>
        /// Valore assoluto del prodotto scalare, limitato a 1
        /// </summary>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <returns></returns>
        internal static float DotAbs(Vector3 e1, Vector3 e2)
        {
            // The value is clamped to 1 because rounding in nearly parallel unit vectors can push
            // the dot product just past 1, and the result is used as a weight.
            float res = Math.Abs(Vector3.Dot(e1, e2));
            if (res > 1) res = 1;
            return res;
        }

        protected static float sqrt(float x)
        {
            return Operations.sqrt(x);
        }

        protected static float sq(float x)
        {
            return Operations.sq(x);
        }

        protected static float tan(float x)
        {
            return Operations.Tan(x);
        }

        protected static float atan(float x)
        {
            return Operations.Atan(x);
        }

        protected static float sin(float x)
        {
            return Operations.Sin(x);
        }

        protected static float cos(float x)
        {
            return Operations.Cos(x);
        }

        protected static float sign(float x)
        {
            return Operations.sign(x);
        }
        #endregion
    }
}
