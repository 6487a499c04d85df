/*
 * Builds data-access objects whose implementation is chosen at run time by the "WebDAL" app
 * setting, which names both the assembly to load and the namespace of its classes. Each Create
 * method appends a fixed class name to that setting, loads the assembly and creates a new instance
 * by reflection, then casts it to the matching IDAL interface. The setting is the only shared
 * state and must be present before any Create method runs.
 */
using System.Configuration;
namespace DALFactory
{
	/// <summary>
	/// Abstract Factory模式创建AbstractProduct对象的具体类
	/// </summary>
	public sealed class DataAccess
	{
		/// <summary>
		/// The private constructor and sealed class leave the static Create methods as the only way
		/// to use this type.
		/// </summary>
		private DataAccess()
		{
		}
		/// <summary>
		/// Read once when the class is first used, so later changes to the configuration are not
		/// seen by this process. A missing key leaves this null, and Assembly.Load then throws on
		/// every call.
		/// </summary>
		private static readonly string path = ConfigurationManager.AppSettings["WebDAL"];//加载层次名程序集
		/// <summary>
		/// 创建Ay数据层接口
		/// </summary>
		public static IDAL.IAyDAL CreateAy()
		{	
			// For a setting of "SqlDAL", this yields the type "SqlDAL.AyDAL", looked up in the
			// assembly named "SqlDAL".
			string ClassNamespace = path + ".AyDAL";		//路径+类名称=完整类名
			// CreateInstance uses the public parameterless constructor and returns null when the
			// type is absent, so the cast below returns null rather than throwing; a type that
			// does not implement the interface throws InvalidCastException.
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			//path是指那个project，
			return (IDAL.IAyDAL)objType;
		}
		/// <summary>
		/// 创建Ct数据层接口。
		/// </summary>
		public static IDAL.ICtDAL CreateCt()
		{	
			string ClassNamespace = path + ".CtDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			// Each call returns a new instance, so callers do not share state through this
			// factory.
			return (IDAL.ICtDAL)objType;
		}
		/// <summary>
		/// 创建Sub数据层接口。
		/// </summary>
		public static IDAL.ISubDAL CreateSub()
		{	
			string ClassNamespace = path + ".SubDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.ISubDAL)objType;
		}
		/// <summary>
		/// 创建Si数据层接口。
		/// </summary>
		public static IDAL.ISiDAL CreateSi()
		{	
			string ClassNamespace = path + ".SiDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.ISiDAL)objType;
		}
		/// <summary>
		/// 创建Cl数据层接口。
		/// </summary>
		public static IDAL.IClDAL CreateClass()
		{	
			// The method is named CreateClass, but the type it builds is ClDAL.
			string ClassNamespace = path + ".ClDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IClDAL)objType;
		}
		/// <summary>
		/// 创建Tc数据层接口。
		/// </summary>
		public static IDAL.ITcDAL CreateTc()
		{	
			string ClassNamespace = path + ".TcDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.ITcDAL)objType;
		}
		/// <summary>
		/// 创建Stu数据层接口。
		/// </summary>
		public static IDAL.IStuDAL CreateStu()
		{	
			string ClassNamespace = path + ".StuDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IStuDAL)objType;
		}
		/// <summary>
		/// 创建Cst数据层接口。
		/// </summary>
		public static IDAL.ICstDAL CreateCst()
		{	
			string ClassNamespace = path + ".CstDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.ICstDAL)objType;
		}
		/// <summary>
		/// 创建Exam数据层接口。
		/// </summary>
		public static IDAL.IExamDAL CreateExam()
		{	
			string ClassNamespace = path + ".ExamDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IExamDAL)objType;
		}
		/// <summary>
		/// 创建Examsub数据层接口。
		/// </summary>
		public static IDAL.IExamsubDAL CreateExamsub()
		{	
			string ClassNamespace = path + ".ExamsubDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IExamsubDAL)objType;
		}
		/// <summary>
		/// 创建Question数据层接口。
		/// </summary>
		public static IDAL.IQuesDAL CreateQuestion()
		{	
			// The method is named CreateQuestion, but it instantiates QuesDAL.
			string ClassNamespace = path + ".QuesDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IQuesDAL)objType;
		}
		/// <summary>
		/// 创建CompositeSub数据层接口。
		/// </summary>
		public static IDAL.ICompositesubDAL CreateCompositesub()
		{	
			string ClassNamespace = path + ".CompositesubDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.ICompositesubDAL)objType;
		}
		/// <summary>
		/// 创建Role数据层接口。
		/// </summary>
		public static IDAL.IRoleDAL CreateRole()
		{	
			string ClassNamespace = path + ".RoleDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IRoleDAL)objType;
		}
		/// <summary>
		/// 创建Account数据层接口。
		/// </summary>
		public static IDAL.IAccountDAL CreateAccount()
		{	
			string ClassNamespace = path + ".AccountDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.IAccountDAL)objType;
		}
		/// <summary>
		/// 创建Notice数据层接口。
		/// </summary>
		public static IDAL.INoticeDAL CreateNotice()
		{
			// The class name here must match a type in the configured assembly exactly, including
			// case.
			string ClassNamespace = path + ".NoticeDAL";
			object objType =System.Reflection.Assembly.Load(path).CreateInstance(ClassNamespace);
			return (IDAL.INoticeDAL)objType;
		}
	}
}
