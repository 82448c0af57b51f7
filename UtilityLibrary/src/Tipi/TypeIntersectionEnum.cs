namespace UtilityLibrary.Tipi
{
    public enum TypeIntersectionEnum
    {
        /// <summary>
        /// All five values are explicit and are not in order of meaning. IntersectionOnlyElementNew
        /// is 4, after IntersectionSegment at 3. NoIntersection is 0 and is the default.
        /// </summary>
        NoIntersection = 0, //NON  intersecano
        IntersectionOnlyElementExistent = 1,// interseca gli esistenti, vuoi anche quelli solo da fare
        IntersectionElementExistentAndNew = 2,// interseca gli esistenti e vuoi anche quelli solo da fare)
        IntersectionSegment = 3,
        IntersectionOnlyElementNew = 4,// supponiamo che i nuovi mi intersecano

        /// <summary>
        /// 5 on: node/edge intersections of geometry frames (node on frame, node off frame, edge).
        /// </summary>
        Node_NODEInGeometryFrame_1 = 5,
        Node_NESSUNONODEInGeometryFrame_2 = 6,
        EdgeGeometryFrame_NESSUNONODEInGeometryFrame_4 = 7
    }

}
