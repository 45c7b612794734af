namespace LorvaTor
{
    /// <summary>
    /// The step a build or deploy run reports to FormReports.OnSetBuildState, which shows it in
    /// front of the report's node.
    /// </summary>
    public enum BuildState
    {
        DYNAMISCH,
        STATISCH,
        DEPLOY,
        DEPLOY_FLAT,
        DEPLOY_DYNAMISCH,
        DEPLOY_STATISCH,
        DEPLOY_ALGEMEEN,
        GET,
        FINDANDREPLACED,
    }

    /// <summary>
    /// Which variants a deploy builds and uploads: all, only the subscription variants, or all
    /// but the subscription variants.
    /// </summary>
    public enum DeploySelectType
    {
        DEPLOY,
        DEPLOY_SUBSCRIPTIONS,
        DEPLOY_WITHOUT_SUBSCRIPTIONS,
    }

    /// <summary>
    /// The report variant a view or subscription works on: the report itself (None) or the copy
    /// under Subscriptions/Dynamisch, Statisch or Algemeen.
    /// </summary>
    public enum SubscribeType
    {
        None,
        Dynamisch,
        Statisch,
        Algemeen,
    }
}
