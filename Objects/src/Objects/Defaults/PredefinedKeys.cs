namespace Objects
{
    /// <summary>
    /// Keys of the templates every model starts with, used as defaults of template keys
    /// (DefaultVal). The first template key is 1, the default of Solid.MaterialKey too.
    /// </summary>
    public enum PredefinedKeys
    {
        kConstitutiveLawElasticTraction = 1
    }
}
