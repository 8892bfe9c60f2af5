/// <summary>
/// 單例物件 不需要掛在遊戲物件上
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> where T : new()
{
	private static T instance;
	public static T Instance
	{
		get
		{
			// Created on first read of Instance, with no locking between threads.
			if (instance == null)
			{
				instance = new T();
            }
			return instance;
		}
	}
}
