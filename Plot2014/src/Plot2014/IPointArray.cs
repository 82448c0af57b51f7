/*
 * Internal contract exposing DatabaseStream points as an array, alongside an integer Index.
 */
namespace Plot2014 {
    internal interface IPointArray {
        DatabaseStream[] Points {
            get;
        }
        int Index {
            get;
        }
    }
}
