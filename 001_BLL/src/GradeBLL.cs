/*
 * Produces the grade list for a school year through a strategy class named in configuration rather
 * than chosen in code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Configuration;
using IBLLStrategy;
using Entity;

namespace BLL
{
    /// <summary>
    ///  项目请求文件描述: 年级业务逻辑层（BLL）
    /// </summary>
    public class GradeBLL
    {
        private static GradeBLL instance = null;
        private static Object o = new object(); 
 
        private GradeBLL() { }
        public static GradeBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new GradeBLL();
                        }
                    }
                }
                return instance;
            }
        }

        public IList<GradeInfo> Generate(int ayyear)
        {
             // The strategy is loaded again on every call; nothing is cached between calls.
             return loadGenerateStrategy().Generate(ayyear);
        }

        private static IGradeStrategy loadGenerateStrategy()
        {
            string assemblyName = ConfigurationManager.AppSettings["GradeStrategyAssembly"];
            string className = ConfigurationManager.AppSettings["GradeStrategyClass"];
            // Loads the assembly named by GradeStrategyAssembly and creates the type named by
            // GradeStrategyClass. If CreateInstance finds no such type it returns null, and
            // Generate then throws. A type that does not implement IGradeStrategy fails the cast.
            return (IGradeStrategy)Assembly.Load(assemblyName).CreateInstance(className);
        }
    
    
    }
}
