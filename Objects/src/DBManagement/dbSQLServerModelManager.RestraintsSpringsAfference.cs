/*
 * Saves structural model elements (truss, joints, links, several restraint kinds, interfaces) to
 * per-table CSV files in a session directory through the shared _manager, and reads them back.
 * When saving, each element table is written first. Elements that carry springs then pass all
 * their springs to SaveSprings, which splits them by concrete type into one table each, and their
 * afference matrices are flattened into rows tagged with the parent key and type. Loading has a
 * fixed order: springs and afference rows must be read first, because LoadTruss and LoadRestraints
 * take those lists and attach them to elements by parent key and type.
 */
using System;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Data;
using MatrixManager;
using Objects.ComputationalElements;
using Objects.GeneratedObjects.Springs;
using System.Linq;
using System.Windows.Documents;
using Objects;

namespace DBManagement
{
    public partial class dbSQLServerModelManager
    {
        #region Truss

        /// <summary>
        /// Writes the truss table, then each truss's single spring from GetSpring, then its
        /// afference rows. On reload, SetSpringsToTruss matches the springs back by ParentKey,
        /// looking only at springs whose ParentType is Truss.
        /// </summary>
        public void SaveTruss(Dictionary<int, Truss> coll, string SessionDir)
        {
            Type tType = typeof(Truss);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Truss", tType, false, SessionDir);

            List<Spring> springs = new List<Spring>();
            foreach(Spring s in coll.Select(x => x.Value.GetSpring()))
            {
                springs.Add(s);
            }
            SaveSprings(SessionDir, springs);
            // The afference rows go to the same table name used by restraints and interfaces.
            // InitializeAffMatrix tells the rows apart by their parentType.
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");

        }

        /// <summary>
        /// Carica i dati delle truss da un db in memoria e nota:
        /// questa operazione va fatta DOPO il caricamento degli spring e della matrice di afferenza perchè servono per collegarli
        /// </summary>
        /// <param name="SessionDir"></param>
        /// <param name="springs"></param>
        /// <param name="ListaDT_Springs"></param>
        /// <param name="AffMatrixItems"></param>
        /// <returns></returns>
        public Dictionary<int, Truss> LoadTruss(string SessionDir, List<Spring> springs, List<DataTable> ListaDT_Springs, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, Truss> coll = new Dictionary<int, Truss>();
            // Fills coll from the truss table, using the "Key" column as the dictionary key.
            _manager.GetDictionary<int, Truss, Truss>(SessionDir, ref coll, "dbo.Truss", "Key");

            // With no truss rows there is nothing to link, so the spring and afference lists are
            // never touched.
            if (coll.Count() > 0)
            {
                //implementa il caricamento degli spring
                if (ListaDT_Springs != null)
                {
                    // The DataTable path runs only when tables are supplied. SetSpringsToTruss
                    // always runs after it, so a truss matched by both paths ends with the spring
                    // from the springs list.
                    _manager.SetSprings(coll, ListaDT_Springs, ElementTypeEnum.Truss, SessionDir);
                }
                SetSpringsToTruss(springs, coll);
                // Rows of other element types in AffMatrixItems are skipped inside
                // InitializeAffMatrix, so the full unfiltered list can be passed here.
                InitializeAffMatrix(coll, AffMatrixItems);
                
            }
            return coll;
        }
        /// <summary>
        /// Assigns each truss-parented spring to the truss with the same key. A spring whose
        /// ParentKey has no truss is ignored. If two springs share a ParentKey, the later one in
        /// the list wins.
        /// </summary>
        private void SetSpringsToTruss(List<Spring> springs, Dictionary<int, Truss> coll)
        {
            if (coll.Count == 0)
                return;

            if (springs == null || springs.Count == 0)
                return;

            // The ParentType filter matters because the list from LoadSprings mixes springs of all
            // parent kinds.
            foreach (Spring spr in springs.Where(x => x.ParentType == ElementTypeEnum.Truss))
            {
                int k = spr.ParentKey;
                if (coll.ContainsKey(k))
                {
                    coll[k].Spring = spr;
                }
            }
        }
        #endregion Truss

        #region Joints

        public void SaveJoints(Dictionary<int, Joint> coll, string SessionDir)
        {
            Type tType = typeof(Joint);
            // Joints carry no springs or afference rows, so writing this one table saves them
            // completely.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Joints", tType, false, SessionDir);
        }

        /// <summary>
        /// Carica i dati dei nodi da un db in memoria
        /// </summary>
        /// <param name="SessionDir"></param>
        /// <returns></returns>
        public Dictionary<int, Joint> LoadJoints(string SessionDir)
        {
            Dictionary<int, Joint> coll = new Dictionary<int, Joint>();
            // Joints are rebuilt from their table alone; nothing is linked after reading.
            _manager.GetDictionary<int, Joint, Joint>(SessionDir, ref coll, "dbo.Joints", "Key");
            return coll;
        }

        #endregion Joints

        #region Links

        public void SaveLinks(Dictionary<int, Link> coll, string SessionDir)
        {
            Type tType = typeof(Link);
            // Links, like joints, are stored in a single table with no related rows.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Links", tType, false, SessionDir);
        }

        /// <summary>
        /// Carica i dati dei link da un db in memoria
        /// </summary>
        /// <param name="SessionDir"></param>
        /// <returns></returns>
        public Dictionary<int, Link> LoadLinks(string SessionDir)
        {
            Dictionary<int, Link> coll = new Dictionary<int, Link>();

            // Rows are keyed by the "Key" column, the same as the other element tables.
            _manager.GetDictionary<int, Link, Link>(SessionDir, ref coll, "dbo.Links", "Key");
            return coll;

        }

        #endregion Links

        #region Restraints

        public void SaveRestraints(Dictionary<int, Restraint> coll, string SessionDir)
        {
            Type tType = typeof(Restraint);

            // Restraints have no springs, only afference rows, which are written next into the
            // shared afference table.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.Restraints", tType, false, SessionDir);            
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");

        }

        /// <summary>
        /// AffMatrixItems is normally the result of LoadAfferenceMatrix. If it is null, the
        /// restraints are returned with their Aff left as read from the table.
        /// </summary>
        public Dictionary<int, Restraint> LoadRestraints(string SessionDir, List<AfferenceMatrixItem> AffMatrixItems)
        {
            Dictionary<int, Restraint> coll = new Dictionary<int, Restraint>();

            //get dictionary principale
            _manager.GetDictionary<int, Restraint, Restraint>(SessionDir, ref coll, "dbo.Restraints", "Key");

            // Runs even when coll is empty; InitializeAffMatrix returns at once in that case.
            InitializeAffMatrix(coll, AffMatrixItems);

            return coll;
        }

        #endregion Restraints

        #region SurfaceRestraint

        public void SaveSurfaceRestraints(Dictionary<int, SurfaceRestraint> coll, string SessionDir)
        {
            Type tType = typeof(SurfaceRestraint);

            // The same collection is written under two table names with the same type. The second
            // table is the one LoadSurfaceRestraints reads with GetInnerDictionary, so the two
            // names must stay paired between save and load.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SurfaceRestraints", tType, false, SessionDir);            
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.SurfaceRestraints_RestraintKeys", tType, false, SessionDir);
        }

        public Dictionary<int, SurfaceRestraint> LoadSurfaceRestraints(string SessionDir)
        {
            Dictionary<int, SurfaceRestraint> coll = new Dictionary<int, SurfaceRestraint>();

            //get dictionary principale
            _manager.GetDictionary<int, SurfaceRestraint, SurfaceRestraint>(SessionDir, ref coll, "dbo.SurfaceRestraints", "Key");
            // Runs on the coll already filled by GetDictionary, so this call must come after the
            // main read.
            _manager.GetInnerDictionary<int, SurfaceRestraint, SurfaceRestraint>(SessionDir, ref coll, "dbo.SurfaceRestraints_RestraintKeys");
            
            return coll;
        }
        #endregion SurfaceRestraint

        #region Pconstraint
        public void SavePconstraints(Dictionary<int, PConstraint> coll, string SessionDir)
        {
            Type tType = typeof(PConstraint);

            // As with surface restraints, a second table holds the node key rows. Loading reads
            // them back as PConstraintDBclass items.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.PConstraint", tType, false, SessionDir);
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.PConstraintNodeKeys", tType, false, SessionDir);
        }

        public Dictionary<int, PConstraint> LoadPconstraints(string SessionDir)
        {
            Dictionary<int, PConstraint> coll = new Dictionary<int, PConstraint>();

            //get dictionary principale
            _manager.GetDictionary<int, PConstraint, PConstraint>(SessionDir, ref coll, "dbo.PConstraint", "Key");

            // Reads every node-key row for all constraints at once. They are then split per
            // constraint by ParentKey.
            List<PConstraintDBclass> lista = _manager.GetList<PConstraintDBclass>(SessionDir, "dbo.PConstraintNodeKeys");

            foreach (PConstraint joint in coll.Values)
            {
                // Overwrites NodeKeys on each constraint. A constraint with no rows gets null, not
                // an empty list.
                joint.NodeKeys = GetPconstraintNodeKeys(lista, joint);
            }

            return coll;
        }

        /// <summary>
        /// Picks the rows whose ParentKey equals bo.Key, sorts them by Key and returns their
        /// Values. For example, rows (parent 5, key 2, value 40), (5, 1, 31) and (6, 1, 7) with
        /// bo.Key 5 give [31, 40]. When nothing matches it returns null.
        /// </summary>
        private List<int> GetPconstraintNodeKeys(List<PConstraintDBclass> list, BaseObject bo)
        {
            var res = from x in list
                      where x.ParentKey == bo.Key
                      orderby x.Key
                      select x.Value;
            if (res.Count() > 0)
                return res.ToList();
            else
            {
                return null;
            }
        }

        #endregion Pconstraint

        #region GeometryLineRestraint

        public void SaveGeometryLineRestraints(Dictionary<int, GeometryLineRestraint> coll, string SessionDir)
        {
            Type tType = typeof(GeometryLineRestraint);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryLineRestraints", tType, false, SessionDir);
            // The second table name must match the one read by GetInnerDictionary in
            // LoadGeometryLineRestraints.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryLineRestraints_RestraintKeys", tType, false, SessionDir);
        }

        public Dictionary<int, GeometryLineRestraint> LoadGeometryLineRestraints(string SessionDir)
        {
            Dictionary<int, GeometryLineRestraint> coll = new Dictionary<int, GeometryLineRestraint>();

            //get dictionary principale
            _manager.GetDictionary<int, GeometryLineRestraint, GeometryLineRestraint>(SessionDir, ref coll, "dbo.GeometryLineRestraints", "Key");
            // Must follow GetDictionary, since it works on the entries already in coll.
            _manager.GetInnerDictionary<int, GeometryLineRestraint, GeometryLineRestraint>(SessionDir, ref coll, "dbo.GeometryLineRestraints_RestraintKeys");

            return coll;
        }
        #endregion GeometryLineRestraint

        #region GeometryPointRestraint
        public void SaveGeometryPointRestraints(Dictionary<int, GeometryPointRestraint> coll, string SessionDir)
        {
            Type tType = typeof(GeometryPointRestraint);

            // Point restraints use a single table, with no inner key table and no afference rows.
            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.GeometryPointRestraint", tType, false, SessionDir);
        }

        public Dictionary<int, GeometryPointRestraint> LoadGeometryPointRestraints(string SessionDir)
        {
            Dictionary<int, GeometryPointRestraint> coll = new Dictionary<int, GeometryPointRestraint>();

            //get dictionary principale
            _manager.GetDictionary<int, GeometryPointRestraint, GeometryPointRestraint>(SessionDir, ref coll, "dbo.GeometryPointRestraint", "Key");
            return coll;
        }

        #endregion GeometryPointRestraint

        #region AfferenceMatrix

        /// <summary>
        /// salva la Matrice di Affrenza dei dofs indipendenti con generico Object padre
        /// </summary>
        /// <param name="coll"></param>
        /// <param name="SessionDir"></param>
        /// <param name="TableName"></param>
        public void SaveAfferenceMatrix<T>(Dictionary<int, T> coll, string SessionDir, string TableName)
            where T : ComputationalElement
        {
            // An empty collection writes nothing at all, not even an empty table.
            if (coll.Count() == 0)
                return;

            // Rows from every element are gathered first, so the table is written in a single
            // SaveListOnCSV call.
            List<AfferenceMatrixItem> helper = new List<AfferenceMatrixItem>();

            foreach (T element in coll.Values)
            {
                PopulateListAfferenceMatrixItem(element, ref helper);
            }

            _manager.SaveListOnCSV(helper, TableName, SessionDir);
        }

        public List<AfferenceMatrixItem> LoadAfferenceMatrix(string SessionDir, string TableName)
        {
            // Returns rows of every parent type stored under TableName. Callers filter them
            // through InitializeAffMatrix.
            return _manager.GetList<AfferenceMatrixItem>(SessionDir, TableName);
        }

        /// <summary>
        /// Flattens e.Aff into rows. The list index i becomes dof, and each of the mat.N terms
        /// becomes one row holding the gdl and alfa at position j. For example, Aff = [matrix with
        /// N=2, null, matrix with N=1] gives two rows with dof 0 and one with dof 2. Null slots add
        /// nothing but keep their index. A null Aff adds no rows.
        /// </summary>
        public void PopulateListAfferenceMatrixItem(ComputationalElement e, ref List<AfferenceMatrixItem> helper)
        {
            List<AfferenceMatrix> Aff = e.Aff;
            if (Aff != null)
            {
                for (int i = 0; i < Aff.Count; i++)
                {
                    AfferenceMatrix mat = Aff[i];
                    if (mat != null)
                    {
                        for (int j = 0; j < mat.N; j++)
                        {
                            // parentType is stored so that rows from different element kinds can
                            // share one table and still be separated on load.
                            AfferenceMatrixItem item = new AfferenceMatrixItem() { parentkey = e.Key, parentType = e.TypeElem, dof = i, gdl = mat.Read_Gdl(j), alfa = mat.Read_Alfa(j) };
                            helper.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Aff on each element from its rows. The element kind is taken from the first
        /// entry in coll, so every value in coll is expected to share that TypeElem. Rows of other
        /// types, or with keys not in coll, are skipped. A null item list or an empty coll returns
        /// without changes.
        /// </summary>
        public void InitializeAffMatrix<T>(Dictionary<int, T> coll, List<AfferenceMatrixItem> AffMatrixItems)
            where T : ComputationalElement
        {
            if (AffMatrixItems == null)
                return;
            if (coll == null || coll.Count == 0)
                return;
            ComputationalElement first = coll.First().Value; //per l'identificazione del tipo di elemento

            //loop in the matrix items
            foreach (AfferenceMatrixItem matItem in AffMatrixItems.Where(x => x.parentType == first.TypeElem).Where(x=>coll.ContainsKey(x.parentkey)))
            {
                //ottiene l'elemento a cui aggiungere i termini della matrice
                ComputationalElement elem = coll[matItem.parentkey];

                //inizializza la matrice di affrenza
                if(elem.Aff==null || elem.Aff.Count<elem.GetDimAffTot())
                {
                    // A missing or too-short Aff is replaced by GetDimAffTot null slots, and any
                    // entries it already had are discarded. For example, GetDimAffTot 6 gives six
                    // nulls, which the next step fills.
                    elem.Aff = new List<AfferenceMatrix>(Enumerable.Repeat((AfferenceMatrix)null, elem.GetDimAffTot()));
                }
                // Slot 0 acts as the marker: once it is set, all slots are taken as created. This
                // block therefore runs only for an element's first matching row, and later rows
                // just append.
                if(elem.Aff[0] == null)
                {
                    for (int i = 0; i < elem.GetDimAffTot(); i++)
                    {
                        elem.Aff[i] = new AfferenceMatrix();
                    }
                }
                //popola gli alfa e i gdl dell'elemento
                elem.Aff[matItem.dof].Add_Alfa(matItem.alfa);
                // Alfa and gdl are appended in the order the rows are enumerated, so each term
                // pair stays aligned. matItem.dof must be below the Aff count, or the indexer
                // throws ArgumentOutOfRangeException.
                elem.Aff[matItem.dof].Add_Gdl(matItem.gdl);

            }
        }

        #endregion AfferenceMatrix

        #region Springs

        /// <summary>
        /// Splits the list by concrete spring type and writes each non-empty group to its own
        /// table. Because the test uses `is`, an item that derives from a listed type also lands in
        /// that type's table. Items matching none of the listed types are not written. A null or
        /// empty list writes nothing.
        /// </summary>
        public void SaveSprings<tipo>(string SessionDir, List<tipo> springs)
        {
            if (springs == null || springs.Count == 0)
                return;

            //SpringLinearElastic
            IEnumerable<tipo> l = springs.Where(s => s is SpringLinearElastic);
            if (l.Count() > 0)
            {
                // ToList is needed because SaveListOnCSV takes a list, while l is a lazy query
                // that Count() has already enumerated once.
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringLinearElastic", SessionDir);
            }

            //SpringHysteretic
            l = springs.Where(s => s is SpringHysteretic);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringHysteretic", SessionDir);
            }

            //SpringCoulomb02
            l = springs.Where(s => s is SpringCoulomb02);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringCoulomb02", SessionDir);
            }

            //SpringCoulomb03
            l = springs.Where(s => s is SpringCoulomb03);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringCoulomb03", SessionDir);
            }

            //SpringElastoplastic
            l = springs.Where(s => s is SpringElastoPlastic);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringElastoPlastic", SessionDir);
            }

            //SpringSteel02
            l = springs.Where(s => s is SpringSteel02);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringSteel02", SessionDir);
            }

            //ConcreteSpring
            l = springs.Where(s => s is SpringConcrete01);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringConcrete01", SessionDir);
            }

            //ConcreteSpring
            l = springs.Where(s => s is SpringConcrete02);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringConcrete02", SessionDir);
            }
            //ConcreteSpring
            l = springs.Where(s => s is SpringConcrete04);
            if (l.Count() > 0)
            {
                _manager.SaveListOnCSV(l.ToList(), "dbo.SpringConcrete04", SessionDir);
            }
        }

        /// <summary>
        /// Reads the linear elastic, hysteretic, Coulomb02, Coulomb03, elastoplastic, Steel02
        /// and concrete tables written by SaveSprings.
        /// </summary>
        public List<Spring> LoadSprings(string SessionDir)
        {
            // The nine tables are read in a fixed order and concatenated. The result is grouped by
            // spring type, not in the order the springs were saved, and parents are linked later
            // by ParentKey.
            List<Spring> res = new List<Spring>();
            //SpringLinearElastic
            List<SpringLinearElastic> springElastic = _manager.GetList<SpringLinearElastic>(SessionDir, "dbo.SpringLinearElastic");
            if (springElastic.Count() > 0)
            {
                res.AddRange(springElastic);
            }

            //SpringHysteretic
            List<SpringHysteretic> hysteretic = _manager.GetList<SpringHysteretic>(SessionDir, "dbo.SpringHysteretic");
            if (hysteretic.Count() > 0)
            {
                res.AddRange(hysteretic);
            }
            //SpringCoulomb02
            List<SpringCoulomb02> coulomb02 = _manager.GetList<SpringCoulomb02>(SessionDir, "dbo.SpringCoulomb02");
            if (coulomb02.Count() > 0)
            {
                res.AddRange(coulomb02);
            }
            //SpringCoulomb03
            List<SpringCoulomb03> coulomb03 = _manager.GetList<SpringCoulomb03>(SessionDir, "dbo.SpringCoulomb03");
            if (coulomb03.Count() > 0)
                res.AddRange(coulomb03);

            //SpringElastoplastic
            List<SpringElastoPlastic> springplastic = _manager.GetList<SpringElastoPlastic>(SessionDir, "dbo.SpringElastoPlastic");
            if (springplastic.Count() > 0)
                res.AddRange(springplastic);

            //SpringSteel02
            List<SpringSteel02> springsteel02 = _manager.GetList<SpringSteel02>(SessionDir, "dbo.SpringSteel02");
            if (springsteel02.Count() > 0)
                res.AddRange(springsteel02);

            //SpringConcrete01
            List<SpringConcrete01> concrete01 = _manager.GetList<SpringConcrete01>(SessionDir, "dbo.SpringConcrete01");
            if (concrete01.Count() > 0)
                res.AddRange(concrete01);

            //SpringConcrete02
            List<SpringConcrete02> concrete02 = _manager.GetList<SpringConcrete02>(SessionDir, "dbo.SpringConcrete02");
            if (concrete02.Count() > 0)
                res.AddRange(concrete02);

            //SpringConcrete04
            List<SpringConcrete04> concrete04 = _manager.GetList<SpringConcrete04>(SessionDir, "dbo.SpringConcrete04");
            if (concrete04.Count() > 0)
                res.AddRange(concrete04);


            // An empty list means no spring table had rows. LoadTruss then assigns no springs
            // through its list path.
            return res;
        }
        #endregion Springs

        #region Interface

        public void SaveInterfaces(Dictionary<int, Interface> coll, string SessionDir)
        {
            // Unlike the other element kinds, interfaces are written as a plain list of values
            // through SaveListOnCSV.
            List<Interface> res = coll.Select(x => x.Value).ToList();
            _manager.SaveListOnCSV(res, "dbo.Interfaces", SessionDir);

            //salva i dati specifici dell'elemento a molle
            List<Spring> springs = new List<Spring>();
            // All GetTrasv arrays are collected first, then all GetSlid arrays, then all
            // GetSlidOutPlan arrays. Each getter must return a non-null array, since AddRange
            // throws on null.
            foreach (Spring[] s in coll.Select(x => x.Value.GetTrasv()))
            {
                springs.AddRange(s);
            }
            foreach (Spring[] s in coll.Select(x => x.Value.GetSlid()))
            {
                springs.AddRange(s);
            }
            foreach (Spring[] s in coll.Select(x => x.Value.GetSlidOutPlan()))
            {
                springs.AddRange(s);
            }
            // One SaveSprings call writes the springs of every interface, split by spring type.
            SaveSprings(SessionDir, springs);

            //salva i dati specifici dell'elemento master-slave
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        /// <summary>
        /// Same flow as SaveInterfaces, but the element table is written with
        /// SaveConcurrentDictionaryOnCSV under its own table name. The springs and afference rows
        /// go to the same shared tables.
        /// </summary>
        public void SaveInterfacesMF(Dictionary<int, InterfaceMF> coll, string SessionDir)
        {
            Type tType = typeof(InterfaceMF);

            _manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.InterfacesMF", tType, false, SessionDir);

            //salva i dati specifici dell'elemento a molle
            List<Spring> springs = new List<Spring>();
            foreach (Spring[] s in coll.Select(x => x.Value.GetTrasv()))
            {
                springs.AddRange(s);
            }
            foreach (Spring[] s in coll.Select(x => x.Value.GetSlid()))
            {
                springs.AddRange(s);
            }
            foreach (Spring[] s in coll.Select(x => x.Value.GetSlidOutPlan()))
            {
                springs.AddRange(s);
            }
            // Springs from InterfaceMF elements go into the same per-type spring tables as truss
            // and interface springs.
            SaveSprings(SessionDir, springs);

            //salva i dati specifici dell'elemento master-slave
            SaveAfferenceMatrix(coll, SessionDir, "dbo.AfferenceMatrixItem");
        }

        #endregion Interface
    }
}
