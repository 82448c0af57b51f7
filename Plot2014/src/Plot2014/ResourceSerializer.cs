#pragma warning disable 1591

namespace Plot2014
{
    using System;
    using System.Dynamic;
    using System.Reflection;
    using System.Reflection.Emit;
    

    /// <summary>
    /// Same as the newobj builder except that it calls the constructor on an existing instance,
    /// passed by reference as the first argument, and returns nothing.
    /// </summary>
    internal class ResourceSerializer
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

        static ResourceSerializer()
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
                ctor = dataCount != 0x00FFFFFF
                    ? (ConstructorInfo)MethodBase.GetMethodFromHandle(module.ResolveMethodHandle(childId), module.ResolveTypeHandle(dataCount))
                    : (ConstructorInfo)MethodBase.GetMethodFromHandle(module.ResolveMethodHandle(childId));
            }
            catch (Exception)
            {
                throw;
            }

            foreach (FieldInfo fld in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField))
            {
                try
                {
                    var paramsInfo = ctor.GetParameters();
                    // One extra slot holds the by-ref target, so a two-parameter constructor gives
                    // three arguments.
                    int paramsCount = paramsInfo.Length + 1;
                    Type[] args = PathAttribute.ProcessPane(paramsCount);
                    // A by-ref argument lets the constructor run on a value-type instance in place
                    // and not on a copy.
                    args[0] = ctor.DeclaringType.MakeByRefType();

                    for (int i = 1; i < paramsCount; i++)
                    {
                        args[i] = paramsInfo[i - 1].ParameterType;
                    }

                    // Returns void, since the constructor sets up the instance it is given rather
                    // than making a new one.
                    DynamicMethod dynamic = new DynamicMethod(string.Empty, null, args, type, true);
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

                    // The short form used past the fourth argument holds an index of at most 255.
                    if (paramsCount > 4)
                    {
                        for (int i = 4; i < paramsCount; i++)
                        {
                            il.Emit(OpCodes.Ldarg_S, (byte)i);
                        }
                    }

                    // A plain call runs the constructor on the given target with no allocation;
                    // the delegate type must take the target by reference first.
                    il.Emit(OpCodes.Call, ctor);
                    il.Emit(OpCodes.Ret);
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
