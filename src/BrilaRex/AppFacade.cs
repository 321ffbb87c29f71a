using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The facade behind which the managers live: message names mapped to commands, and the
    /// managers, which are components of the object tagged "GameManager".
    /// </summary>
    public class AppFacade
    {
        private static AppFacade instance;
        private readonly object m_lockObj = new object();
        private Dictionary<string, Type> m_commandMap = new Dictionary<string, Type>();
        private Dictionary<string, object> m_managers = new Dictionary<string, object>();

        public static AppFacade Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppFacade();
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs StartUpCommand, with "StartFirst" registered for the message it sends once the
        /// managers are added.
        /// </summary>
        public void StartUp()
        {
            RegisterCommand("StartFirst", typeof(StartFirstCommand));
            RegisterCommand("StartUp", typeof(StartUpCommand));
            SendMessageCommand("StartUp");
            RemoveMultiCommand("StartUp");
        }

        /// <summary>
        /// Registering a name again replaces its command.
        /// </summary>
        public void RegisterCommand(string commandName, Type commandType)
        {
            lock (m_lockObj)
            {
                m_commandMap[commandName] = commandType;
            }
        }

        public void RemoveMultiCommand(params string[] commandName)
        {
            lock (m_lockObj)
            {
                for (int i = 0; i < commandName.Length; i++)
                {
                    m_commandMap.Remove(commandName[i]);
                }
            }
        }

        /// <summary>
        /// A name with no command does nothing. Each message runs a new instance of its command.
        /// </summary>
        public void SendMessageCommand(string message, object body = null, string type = null)
        {
            Type commandType;
            lock (m_lockObj)
            {
                if (!m_commandMap.TryGetValue(message, out commandType)) return;
            }
            ICommand command = (ICommand)Activator.CreateInstance(commandType);
            command.Execute(new Message(message, body, type));
        }

        /// <summary>
        /// Adds the manager to the GameManager object under its type name, or takes the one
        /// already there. It is logged first: adding GameManager turns the log off.
        /// </summary>
        public void AddManager<T>(string typeName) where T : Component
        {
            Debug.Log("AddManager:>" + typeName);
            GameObject go = GameObject.FindGameObjectWithTag("GameManager");
            T manager = go.GetComponent<T>();
            if (manager == null)
            {
                manager = go.AddComponent<T>();
            }
            lock (m_lockObj)
            {
                m_managers[typeName] = manager;
            }
        }

        /// <summary>
        /// Null for a manager not added. A destroyed manager is still handed back, as Unity keeps
        /// the C# object, so the managers' OnDestroy can reach each other at quit.
        /// </summary>
        public T GetManager<T>(string typeName)
        {
            object manager;
            lock (m_lockObj)
            {
                m_managers.TryGetValue(typeName, out manager);
            }
            if (!(manager is T))
            {
                return default(T);
            }
            return (T)manager;
        }
    }

    /// <summary>
    /// The message a command receives: its name, the body and the optional type text.
    /// </summary>
    public class Message : IMessage
    {
        public Message(string name, object body, string type)
        {
            Name = name;
            Body = body;
            Type = type;
        }

        public string Name { get; private set; }
        public object Body { get; private set; }
        public string Type { get; private set; }
    }
}
