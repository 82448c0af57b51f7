/*
 * Saves and loads model data for a session: analyses and their states, internal constraints,
 * response spectra, load functions and textures. Almost every call goes through the shared
 * _manager, naming a table and a session directory. Savers flatten the in-memory collections into
 * lists and often write the same list to several tables, one for the parent rows and others for
 * child data. Loaders do the reverse, reading a main table keyed by a column and then filling
 * child collections from further tables into the same result via ref. UpdateAnalysisStepAndState,
 * SaveTextures and GetReactionSums also touch TextWriterManager or DatabaseManager directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Objects;
using Objects.ComputationalElements;
using Objects.Analyses;
using Objects.Loads;
using UtilityLibrary;
using UtilityLibrary.IO;
using Objects.ModelProperty;
using UtilityLibrary.Tipi;

namespace DBManagement
{
	public partial class dbSQLServerModelManager
	{
		#region ANALYSES
		/// <summary>
		/// Writes each analysis to three tables, then gathers the nested states, push-modal sets,
		/// Bradevia phases, dynamic loads and stage items from all analyses into one list per
		/// table.
		/// </summary>
		public void SaveAnalyses(string PathSessionDir, SortedList<int, Analysis> Analyses)
		{

			DeleteAllAnalyses();

			List<Analysis> l = Analyses.Values.ToList();

			_manager.SaveListOnCSV(l, "dbo.Analysis", PathSessionDir);
			_manager.SaveListOnCSV(l, "dbo.AnalysisActiveModelPoints", PathSessionDir);
			_manager.SaveListOnCSV(l, "dbo.AnalysisDisplModelPoints", PathSessionDir);

			// Null entries in States are skipped, so only real state objects are written.
			List<AnalysisState> ll = new List<AnalysisState>();
			foreach (Analysis item in l)
				foreach (AnalysisState item1 in item.States.Values)
					if (item1 != null)
						ll.Add(item1);

			_manager.SaveListOnCSV(ll, "dbo.AnalysisStates", PathSessionDir);



			List<PushModalSet> ll0 = new List<PushModalSet>();
			foreach (Analysis item in l)
				if (item.PushModalSettings != null)
					foreach (PushModalSet item1 in item.PushModalSettings.Values)
						if (item1 != null)
							ll0.Add(item1);

			// The PushModalSet table is written only when at least one analysis has a non-null
			// set; PushModalSettings may itself be null.
			if (ll0.Count() > 0)
				_manager.SaveListOnCSV(ll0, "dbo.PushModalSet", PathSessionDir);

			List<BradeviaPhaseItem> ll1 = new List<BradeviaPhaseItem>();
			// BradeviaPhases, DynamicLoads and StageItems are read without a null check, so every
			// analysis must carry all three collections, even if empty.
			foreach (Analysis item in l)
				ll1.AddRange(item.BradeviaPhases.Values.ToList());

			_manager.SaveListOnCSV(ll1, "dbo.BradeviaPhases", PathSessionDir);


			List<DynamicLoad> ll1b = new List<DynamicLoad>();
			foreach (Analysis item in l)
				ll1b.AddRange(item.DynamicLoads.Values.ToList());

			_manager.SaveListOnCSV(ll1b, "dbo.DynamicLoads", PathSessionDir);


			List<StageItem> ll2 = new List<StageItem>();
			foreach (Analysis item in l)
				ll2.AddRange(item.StageItems.Values.ToList());

			_manager.SaveListOnCSV(ll2, "dbo.StageItem", PathSessionDir);

			l = null;
		}

		/// <summary>
		/// Keeps only analyses that have at least one state row marked ExecutedCompleted or
		/// ExecutedNotCompleted. Several state rows can share a key (one per combination); the
		/// ContainsKey check adds the analysis once, e.g. key 3 with combination 1 completed and
		/// combination 2 not completed yields one entry.
		/// </summary>
		public SortedList<int, Analysis> GetExecutedAnalyses(string SessionDir)
		{
			SortedList<int, Analysis> res = new SortedList<int, Analysis>();

			SortedList<int, Analysis> l = GetAnalyses(SessionDir);

			List<AnalysisState> stateCheck = _manager.GetList<AnalysisState>(SessionDir, "dbo.AnalysisStates");

			foreach (var item in stateCheck)
				if (item.State == AnalysisStateEnum.ExecutedCompleted || item.State == AnalysisStateEnum.ExecutedNotCompleted)
					if (!res.ContainsKey(item.Key))
						res.Add(item.Key, l[item.Key]);

			l = null;

			return res;
		}
		/// <summary>
		/// Rewrites the whole states table: every row whose key and combination both match gets the
		/// new step and state, and if none match the table is rewritten unchanged.
		/// </summary>
		public void UpdateAnalysisStepAndState(string SessionDir, int AnalysisKey, int Combination, int Step, AnalysisStateEnum State)
		{
			List<AnalysisState> l = _manager.GetList<AnalysisState>(SessionDir, "dbo.AnalysisStates");
			foreach (AnalysisState item in l)
				if (item.Key == AnalysisKey && item.Combination == Combination)
				{
					item.Step = Step;
					item.State = State;
				}

			// The table is cleared before the updated list is saved again under the same name.
			_manager.DeleteTable("dbo.AnalysisStates");
			_manager.SaveListOnCSV(l, "dbo.AnalysisStates", SessionDir);

			TextWriterManager.StopThreadWriter();
		}

		#endregion

		#region INTERNAL CONSTRAINTS

		/// <summary>
		/// The same dictionary feeds two tables, the constraints themselves and their slave
		/// elements.
		/// </summary>
		public void SaveInternalConstraints(Dictionary<int, InternalConstraint> coll, string SessionDir)
		{
			Type ty = typeof(InternalConstraint);

			
			_manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.InternalConstraint", ty, false, SessionDir);

			_manager.SaveConcurrentDictionaryOnCSV(coll, "dbo.InternalConstraintSlaveElements", ty, false, SessionDir);


		}
		/// <summary>
		/// The main table is read first, keyed on "Key"; the slave-element pass then runs on the
		/// dictionary that pass filled.
		/// </summary>
		public Dictionary<int, InternalConstraint> LoadInternalConstraints(string SessionDir)
		{
			Dictionary<int, InternalConstraint> result = new Dictionary<int, InternalConstraint>();

			_manager.GetDictionary<int, InternalConstraint, InternalConstraint>(SessionDir, ref result, "dbo.InternalConstraint", "Key");

			_manager.GetInnerDictionary<int, InternalConstraint, InternalConstraint>(SessionDir, ref result, "dbo.InternalConstraintSlaveElements");

			return result;
		}

		#endregion

		#region SPECTRUMS

		

		/// <summary>
		/// Spectra are split by runtime type with "as"; a spectrum that is neither ITA2018 nor
		/// custom is not written to any table. Custom spectra go to three tables.
		/// </summary>
		public void SaveSpectrums(string PathSessionDir, SortedList<int, SpectralResponse> Spectrums)
		{
			_manager.DeleteTable("dbo.SpectrumResponseITA2018");
			_manager.DeleteTable("dbo.SpectralResponseCustom");

			List<SpectralResponseITA2018> l = Spectrums.Values.Where(x => x as SpectralResponseITA2018 != null).Select(x => x as SpectralResponseITA2018).ToList();

			_manager.SaveListOnCSV(l, "dbo.SpectrumResponseITA2018", PathSessionDir);


			List<SpectralResponseCustom> ss = Spectrums.Values.Where(x => x as SpectralResponseCustom != null).Select(x => x as SpectralResponseCustom).ToList();

			_manager.SaveListOnCSV(ss, "dbo.SpectralResponseCustom", PathSessionDir);
			_manager.SaveListOnCSV(ss, "dbo.SpectralResponseCustomT", PathSessionDir);
			_manager.SaveListOnCSV(ss, "dbo.SpectralResponseCustomA", PathSessionDir);
		}
		/// <summary>
		/// Both kinds are merged into one list keyed by their keys; SortedList.Add throws if an
		/// ITA2018 spectrum and a custom spectrum share a key.
		/// </summary>
		public SortedList<int, SpectralResponse> LoadSpectrums(string SessionDir)
		{
			SortedList<int, SpectralResponse> result = new SortedList<int, SpectralResponse>();

			SortedList<int, SpectralResponseITA2018> l = _manager.GetSortedList<SpectralResponseITA2018>(SessionDir, "dbo.SpectrumResponseITA2018", "Key");
			SortedList<int, SpectralResponseCustom> ss = _manager.GetSortedList<SpectralResponseCustom>(SessionDir, "dbo.SpectralResponseCustom", "Key");
			// The T and A tables fill child data into the custom spectra already loaded into ss.
			_manager.GetInnerSortedList<int, SpectralResponseCustom, SpectralResponseCustom>(SessionDir, ref ss, "dbo.SpectralResponseCustomT");
			_manager.GetInnerSortedList<int, SpectralResponseCustom, SpectralResponseCustom>(SessionDir, ref ss, "dbo.SpectralResponseCustomA");

			foreach (var item in l)
				result.Add(item.Key, item.Value);

			foreach (var item in ss)
				result.Add(item.Key, item.Value);

			return result;
		}



		#endregion


		#region FUNCTIONS
		public void DeleteAllLoadFunctions()
		{
			_manager.DeleteTable("dbo.LoadFunction");
		}
		public void SaveLoadFunctions(string PathSessionDir, SortedList<int, LoadFunction> LoadFunctions)
		{
			DeleteAllLoadFunctions();

			_manager.SaveListOnCSV(LoadFunctions.Values.ToList(), "dbo.LoadFunction", PathSessionDir);
		}

		public void DeleteAllLoadFunctionItems()
		{
			_manager.DeleteTable("dbo.LoadFunctionItem");
		}
		public void SaveLoadFunctionItems(string PathSessionDir, SortedList<int, LoadFunctionItem> LoadFunctionItems)
		{
			DeleteAllLoadFunctionItems();

			_manager.SaveListOnCSV(LoadFunctionItems.Values.ToList(), "dbo.LoadFunctionItem", PathSessionDir);
		}

		/// <summary>
		/// Loads the function row by "key", then sets its Values to the item rows whose ParentKey
		/// equals that key.
		/// </summary>
		public LoadDynamicFunction GetLoadDynamicFunctionByKey(string SessionDir,int key)
        {
			LoadDynamicFunction dyn= _manager.GetList<LoadDynamicFunction>(SessionDir,"dbo.LoadDynamicFunction", "key", key).FirstOrDefault();
			dyn.Values = _manager.GetList<LoadDynamicFunctionItem>(SessionDir, "dbo.LoadDynamicFunctionItem","ParentKey", key);
			return dyn;
		}
		public LoadFunction GetLoadFunctionByKey(string SessionDir, int key)
		{
			return _manager.GetList<LoadFunction>(SessionDir,"dbo.LoadFunction", "key", key).FirstOrDefault();
		}

		public SortedList<int, LoadFunction> GetLoadFunctions(string SessionDir)
		{
			return _manager.GetSortedList<LoadFunction>(SessionDir,"dbo.LoadFunction", "key");
		}

		public SortedList<int, LoadFunctionItem> GetLoadFunctionItems(string SessionDir)
		{
			return _manager.GetSortedList<LoadFunctionItem>(SessionDir,"dbo.LoadFunctionItem", "key");
		}
		/// <summary>
		/// Loads every function item, keeps those with a positive key and the given
		/// loadFunctionKey, and copies them into a new SortedList; with loadFunctionKey 4, items
		/// keyed 0 or belonging to function 5 are dropped.
		/// </summary>
		public SortedList<int, LoadFunctionItem> GetLoadFunctionItemsByKey(string SessionDir,int loadFunctionKey)
		{
			IEnumerable<KeyValuePair<int, LoadFunctionItem>> ww = _manager.GetSortedList<LoadFunctionItem>(SessionDir,"dbo.LoadFunctionItem", "key").Where(x=>x.Key>0 && x.Value.loadFunctionKey == loadFunctionKey);
			SortedList<int,LoadFunctionItem> sorted = new SortedList<int, LoadFunctionItem>();

			foreach (KeyValuePair<int, LoadFunctionItem> pair in ww)
			{
				sorted.Add(pair.Key, pair.Value);
			}
			return sorted;
		}

		/// <summary>
		/// Returns the typeDiscr flag of the first function row with the given key.
		/// </summary>
		public bool GetTypeDiscrLoadFunctionByKey(string SessionDir, int _loadfunctionKey)
        {
			return _manager.GetList<LoadFunction>(SessionDir,"dbo.LoadFunction", "key", _loadfunctionKey).FirstOrDefault().typeDiscr;
		}
		/// <summary>
		/// dof is 1-based: dof 1 reads R[0]. One value is returned per ReactionSumStates row for
		/// the analysis and combination, read through DatabaseManager.database rather than
		/// _manager.
		/// </summary>
		public double[] GetReactionSums(string _pathSessionDir, int AnalysisKey, int Combination, int dof)
		{
			return DatabaseManager.database.GetByCombination<ReactionSum>(DatabaseBase.Tables.ReactionSumStates, AnalysisKey, Combination).ToList().Select(x => x.R[dof - 1]).ToArray();
		}


		#endregion

		#region Model Properties
		public SortedList<int, TextureF> LoadTextures(string SessionDir)
		{
			return _manager.GetSortedList<TextureF>(SessionDir,"dbo.Texture", "Key");
		}
		public void SaveTextures(string PathSessionDir, List<TextureF> listTexture)
		{
			// The texture table is cleared, then written from the given list.
			_manager.DeleteTable("dbo.Texture");
			_manager.SaveListOnCSV(listTexture, "dbo.Texture", PathSessionDir);
			TextWriterManager.StopThreadWriter();
		}

		#endregion



		/// <summary>
		/// Exposes _manager's generic keyed loader for any table and element type.
		/// </summary>
		public SortedList<int, tipo> GetSortedList<tipo>(string SessionDir,string tablename, string Key)
        {
			return _manager.GetSortedList<tipo>(SessionDir, tablename,Key);
        }

		public List<DataTable> ReadListOfDataTable(string SessionDir, string TableName)
		{
			return _manager.ReadListOfDataTable(SessionDir, TableName, -1, -1, -1);
		}
	}
}
