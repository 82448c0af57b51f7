/*
 * Classifies view directions: Is3Dview accepts View3D and the three plane views XY, XZ and YZ,
 * while Is3DPlanview accepts only those three plane views.
 */
namespace UtilityLibrary.Tipi
{
    public static class ViewDirectionManager
    {
        public static bool Is3Dview(ViewDirectionEnum ViewDirection)
        {
            if (ViewDirection == ViewDirectionEnum.View3D || ViewDirection == ViewDirectionEnum.XZ || ViewDirection == ViewDirectionEnum.YZ || ViewDirection == ViewDirectionEnum.XY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every direction passing this test also passes Is3Dview; the two differ only on View3D.
        /// </summary>
        public static bool Is3DPlanview(ViewDirectionEnum ViewDirection)
        {
            if (ViewDirection == ViewDirectionEnum.XZ || ViewDirection == ViewDirectionEnum.YZ || ViewDirection == ViewDirectionEnum.XY)
            {
                return true;
            }

            return false;
        }
    }
}
