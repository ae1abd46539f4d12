using System.Reflection;

namespace RenteTo.Common
{
   /// <summary>
   /// Describes an assembly from its attributes.
   /// </summary>
   public class AssemblyInfo
   {
      /// <summary>
      /// Describes the program's entry assembly.
      /// </summary>
      public AssemblyInfo()
         : this(Assembly.GetEntryAssembly() ?? typeof(AssemblyInfo).Assembly)
      {
      }

      public AssemblyInfo(Assembly assembly)
      {
         Assembly = assembly;
      }

      public Assembly Assembly { get; private set; }

      public string Company
      {
         get
         {
            var attribute = (AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(Assembly, typeof(AssemblyCompanyAttribute));
            return attribute == null ? string.Empty : attribute.Company;
         }
      }

      public string Location { get { return Assembly.Location; } }

      public string Name { get { return Assembly.GetName().Name; } }

      public string ProductFullName
      {
         get
         {
            var attribute = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly, typeof(AssemblyProductAttribute));
            return (attribute == null ? Name : attribute.Product) + " " + Assembly.GetName().Version;
         }
      }
   }
}
