using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the managers (components on the "GameManager" object) by name, the commands by message
/// name, and the views that listen to messages.
/// </summary>
public class Facade {
	private Dictionary<string, object> m_Managers = new Dictionary<string, object>();
	private Dictionary<string, Type> m_Commands = new Dictionary<string, Type>();
	private Dictionary<string, List<IView>> m_Views = new Dictionary<string, List<IView>>();

	public void RegisterCommand(string commandName, Type commandType) {
		m_Commands[commandName] = commandType;
	}

	public void RegisterViewCommand(IView view, string[] commandNames) {
		foreach (string name in commandNames) {
			List<IView> views;
			if (!m_Views.TryGetValue(name, out views)) {
				views = new List<IView>();
				m_Views.Add(name, views);
			}
			if (!views.Contains(view)) views.Add(view);
		}
	}

	/// <summary>
	/// Runs the command registered for the message, then hands the message to its views.
	/// </summary>
	public void SendMessageCommand(string message, object body = null) {
		IMessage msg = new Message(message, body);
		Type commandType;
		if (m_Commands.TryGetValue(message, out commandType)) {
			((ICommand)Activator.CreateInstance(commandType)).Execute(msg);
		}
		List<IView> views;
		if (m_Views.TryGetValue(message, out views)) {
			foreach (IView view in views.ToArray()) view.OnMessage(msg);
		}
	}

	/// <summary>
	/// Adds the manager component to the "GameManager" object and keeps it under its name.
	/// </summary>
	public T AddManager<T>(string typeName) where T : Component {
		T manager = GameObject.Find("GameManager").AddComponent<T>();
		m_Managers[typeName] = manager;
		return manager;
	}

	public T GetManager<T>(string typeName) where T : class {
		object manager;
		return m_Managers.TryGetValue(typeName, out manager) ? manager as T : null;
	}
}
