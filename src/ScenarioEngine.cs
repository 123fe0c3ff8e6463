/*
 * Lazily created singleton that queues localized scenario lines: Load appends every element of a
 * scenario with its position and text, and GetData returns the live queue that callers read and
 * dequeue. Initialize resets pause to false and replaces the queue.
 */
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
public class ScenarioEngine
{
	public struct TextData
	{
		public Master.Scenario.Position position;
		public string text;
		public TextData(Master.Scenario.Position position, string text)
		{
			this.position = position;
			this.text = text;
		}
	}

	private static ScenarioEngine instance_;
	public static ScenarioEngine instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new ScenarioEngine();
			}
			return instance_;
		}
	}

	private Queue<TextData> dataQueue;

	public bool pause { get; private set; }

	private ScenarioEngine()
	{
		Initialize();
	}

	public void Initialize()
	{
		pause = false;
		dataQueue = new Queue<TextData>();
	}

	public void Load(int scenarioId)
	{
		List<Master.Scenario.Element> scenario = MasterScenario.GetScenario(scenarioId);
		foreach (Master.Scenario.Element element in scenario)
		{
            // Loading again appends to any lines still queued; call Initialize first to start
            // empty.
            dataQueue.Enqueue(new TextData((Master.Scenario.Position)element.position, MasterText.Localize(element.text)));
        }
	}

	public Queue<TextData> GetData()
	{
		return dataQueue;
	}

	public bool HasScenario()
	{
		return dataQueue.Count != 0;
	}
}
}
