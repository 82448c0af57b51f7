using Xunit;

// The model is a singleton (ModelLibrary.Model.GetIstance) shared by the parts: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
