#pragma warning disable 1591

namespace Plot2014
{
    using System;
    using System.Dynamic;
    using System.Reflection;
    using System.Reflection.Emit;
    

    /// <summary>
    /// Fills each delegate field of a resolved type with a dynamic method that calls a given
    /// constructor through newobj and returns the new object.
    /// </summary>
    internal class NetworkSerializer
    {
        private static readonly int generatorDisposed;
        private static readonly int childId;
        private static readonly int dataCount;
        private static readonly int logEnabled;
        private static readonly int previousPropStore;
        private static readonly int pathMap;
        private static readonly int previousCategory;
        private static readonly int querySet;
        private static readonly int windowSet;
        private static readonly int optionsDisposed;
        private static readonly int fontHeader;
        private static readonly int propStorePosition;
        private static readonly int handlerEnabled;
        private static readonly int lastId;
        private static readonly int valuesToken;
        private static readonly int versionSet;
        private static readonly int wrapper;
        private static readonly int reasonList;
        private static readonly int sessionID;
        private static readonly int parentData;
        private static readonly System.ModuleHandle module;

        /// <summary>
        /// The module handle is only set once the lookup type resolves; otherwise it stays default
        /// and later resolves fail.
        /// </summary>
        static NetworkSerializer()
        {
            if (Type.GetTypeFromHandle(ToolbarCollection.ProcessPane()) != null)
            {
                module = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
            }
        }

        public static void ProcessPane(int generatorDisposed, int childId, int dataCount)
        {
            Type type;
            ConstructorInfo ctor;
            try
            {
                type = Type.GetTypeFromHandle(module.ResolveTypeHandle(generatorDisposed));
                // 0x00FFFFFF means no declaring type token, so the constructor is resolved on its
                // own; any other value gives the generic owner type it is resolved in.
                ctor = dataCount != 0x00FFFFFF
                    ? (ConstructorInfo)MethodBase.GetMethodFromHandle(module.ResolveMethodHandle(childId), module.ResolveTypeHandle(dataCount))
                    : (ConstructorInfo)MethodBase.GetMethodFromHandle(module.ResolveMethodHandle(childId));
            }
            catch (Exception)
            {
                // Resolve failures are passed on to the caller; failures while building a delegate
                // per field are swallowed below, which leaves that field null.
                throw;
            }

            foreach (FieldInfo fld in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField))
            {
                try
                {
                    var paramsInfo = ctor.GetParameters();
                    int paramsCount = paramsInfo.Length;
                    Type[] args = PathAttribute.ProcessPane(paramsCount);
                    for (int i = 0; i < paramsCount; i++)
                    {
                        args[i] = paramsInfo[i].ParameterType;
                    }

                    // Skipping visibility checks lets the method call non-public constructors; it
                    // is owned by the resolved type.
                    DynamicMethod dynamic = new DynamicMethod(string.Empty, ctor.DeclaringType, args, type, true);
                    ILGenerator il = dynamic.GetILGenerator();
                    if (paramsCount > 0)
                    {
                        il.Emit(OpCodes.Ldarg_0);
                    }

                    if (paramsCount > 1)
                    {
                        il.Emit(OpCodes.Ldarg_1);
                    }

                    if (paramsCount > 2)
                    {
                        il.Emit(OpCodes.Ldarg_2);
                    }

                    if (paramsCount > 3)
                    {
                        il.Emit(OpCodes.Ldarg_3);
                    }

                    // Arguments past the fourth use the short form, which holds an index of at
                    // most 255.
                    if (paramsCount > 4)
                    {
                        for (int i = 4; i < paramsCount; i++)
                        {
                            il.Emit(OpCodes.Ldarg_S, (byte)i);
                        }
                    }

                    il.Emit(OpCodes.Newobj, ctor);
                    il.Emit(OpCodes.Ret);
                    // The field's delegate type has to match the constructor's parameters and
                    // return type, or CreateDelegate throws.
                    var del = dynamic.CreateDelegate(type);
                    fld.SetValue(null, del);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
