/*
 * Internal contract exposing DatabaseStream points as an enumerable sequence, alongside an integer
 * Index.
 */
namespace Plot2014 {
    internal interface IPointSequence {
        System.Collections.Generic.IEnumerable<DatabaseStream> Points {
            get;
        }
        int Index {
            get;
        }
    }
}
