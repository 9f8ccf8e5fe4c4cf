using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
	/// <summary>
	/// Класс коллекции записей из "idx1" блока. Обеспечивает интерфейс обращения к записям через класс IndexEntry.
	/// </summary>
	internal class IndexEntryCollection : IEnumerable
	{
		/// <summary>
		/// Добавляет в коллекцию новый элемент.
		/// </summary>
		/// <param name="entry">Ссылка на элемент записи из "idx1" блока.</param>
		public void Add(AVIINDEXENTRY entry)
		{
			entries.AddLast(entry);
		}

		/// <summary>
		/// Возвращает количество записей в коллекции.
		/// </summary>
		/// <returns>Количество добавленных записей.</returns>
		public int Count() => entries?.Count ?? 0;

		/// <summary>
		/// Подсчитывает количество записей в коллекции.
		/// </summary>
		/// <param name="predicate">Функция проверки, что запись относится ко входному потоку.</param>
		/// <returns>Количество записей внутри коллекции.</returns>
		public int Count(Func<AVIINDEXENTRY, bool> predicate) => entries.Count(predicate);

		/// <summary>
		/// Возвращает первый элемент записей коллекции, обеспечивая нависимость от коллекции не LinkedList<AVIINDEXENTRY>.
		/// </summary>
		/// <returns>Первый элемент записей коллекции.</returns>
		public AVIINDEXENTRY First() => entries?.First();

		/// <summary>
		/// Нахождение элемента записи в коллекции по условию <paramref name="predicate"/>
		/// </summary>
		/// <param name="predicate">Условие поиска.</param>
		/// <returns>Элемент коллекции.</returns>
		public IndexEntry FindEntry(Func<LinkedListNode<AVIINDEXENTRY>, bool> predicate)
		{
			// Walks the whole list from the head; a miss leaves currentNode null and still yields
			// an IndexEntry wrapping null, not a null reference.
			LinkedListNode<AVIINDEXENTRY> currentNode = entries.First;

			while (currentNode != null)
			{
				if (predicate(currentNode))
				{
					break;
				}

				currentNode = currentNode.Next;
			}

			// Callers get a non-null IndexEntry even when nothing matched; its Id is then "" and
			// its numeric fields are 0, and Next and Previous return null.
			return new IndexEntry(currentNode);
		}

		/// <summary>
		/// Обеспечивает перечислитель массива записей коллекции.
		/// </summary>
		/// <returns>Перечислитель массива записей коллекции.</returns>
		public IEnumerator GetEnumerator()
		{
			return entries?.GetEnumerator();
		}

		/// <summary>
		/// Массив записей "idx1" блока.
		/// </summary>
		private LinkedList<AVIINDEXENTRY> entries = new LinkedList<AVIINDEXENTRY>();
	}

	/// <summary>
	/// Класс записи с данными о Chunk элементе внутри "movi" блока. 
	/// </summary>
	internal class IndexEntry
	{
		/// <summary>
		/// Идентификатор потока chunk-а.
		/// </summary>
		public string Id => entry?.Value?.id ?? "";

		/// <summary>
		/// Флаг chunk-а (с ключевой выборкой / без).
		/// </summary>
		public int Flags => entry?.Value?.flags ?? 0;

		/// <summary>
		/// Смещение chunk-а в байтах.
		/// </summary>
		public int ChunkOffset => entry?.Value?.chunkOffset ?? 0;

		/// <summary>
		/// Длина chunk-а в байтах.
		/// </summary>
		public int ChunkLength => entry?.Value?.chunkLength ?? 0;

		/// <summary>
		/// Следующий соответвующий потоку (Id) IndexEntry.
		/// </summary>
		public IndexEntry Next
		{
			// Skips entries of other streams, so Next steps through only the chunks whose id
			// equals this entry's id; interleaved audio and video are passed over.
			get
			{
				LinkedListNode<AVIINDEXENTRY> resultNode = entry?.Next;

				while (resultNode != null)
				{
					if (resultNode.Value.id == entry.Value.id)
					{
						break;
					}

					resultNode = resultNode.Next;
				}

				// Null marks the end of this stream's entries, which ends the loops that walk
				// forward with Next.
				return resultNode != null ? new IndexEntry(resultNode) : null;
			}
		}

		/// <summary>
		/// Предыдущий соответвующий потоку (Id) IndexEntry.
		/// </summary>
		public IndexEntry Previous
		{
			// Mirror of Next: walks backward past chunks of other streams and returns null before
			// the first entry with the same id.
			get
			{
				LinkedListNode<AVIINDEXENTRY> resultNode = entry?.Previous;

				while (resultNode != null)
				{
					if (resultNode.Value.id == entry.Value.id)
					{
						break;
					}
					else
						resultNode = resultNode.Previous;
				}

				return resultNode != null ? new IndexEntry(resultNode) : null;
			}
		}

		/// <summary>
		/// Коструктор полей <see cref="entry"/>
		/// </summary>
		/// <param name="entry">Узел записи в коллекции.</param>
		public IndexEntry(LinkedListNode<AVIINDEXENTRY> entry)
		{
			this.entry = entry;
		}

		private readonly LinkedListNode<AVIINDEXENTRY> entry;
	}
}
