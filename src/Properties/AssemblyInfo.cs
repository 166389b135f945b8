using System.Reflection;

// 飞信 V3.0（FetionDllProgram 记入日志的版本），关于飞信显示此版本
[assembly: AssemblyVersion("3.0.0.0")]
