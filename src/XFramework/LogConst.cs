using UnityEngine;
using System;

namespace XFramework
{
    // 日志类型
    public enum DebugType {
        Console,		// 日志信息	
        Memory,			// 内存信息
        System,			// 系统信息
        Screen,			// 屏幕信息
        Quality,		// 质量信息
        Environment		// 环境信息
    }

    /// <summary>
    /// A value type holding only strings; each field is null until assigned.
    /// </summary>
    public struct LogData 
    {
        public string time;			// 时间
        public string type;			// 类型
        public string message;		// 消息
        public string stackTrace;   // 输出栈
    }
}
