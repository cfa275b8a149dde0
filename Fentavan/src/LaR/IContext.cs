/*
 * Contract for a keyed value collection that is passed whole to logging and reporting calls.
 */
namespace Fentavan.LaR
{
	public interface IContext
	{
		void Add(string key,object value);
		void Remove(string key);
		void Clear();
		int Count();
		bool Contains(string key);
		string[] GetKeys();
		object GetDictionary();
	}

}
