/*
 * Keeps a stack of inactive cell instances parented under this object, filled in Awake with
 * initialPoolSize copies of the prefab. GetCharacterCell pops one and creates a new cell first
 * when the stack is empty, while ReleaseCharacterCell deactivates a cell and pushes it back.
 */
using System.Collections.Generic;
using Fillwords.Controllers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Fillwords.Models.Board
{
	public class CharacterCellsPool : MonoBehaviour
	{
		public GameObject characterCellPrefab;
		public int initialPoolSize = 100;
		
		private Stack<CharacterCellController> _characterCellsPool = new Stack<CharacterCellController>();

		private void Awake()
		{
			for (var i = 0; i < initialPoolSize; i++)
			{
				InstantiateCharacterCell();
			}
		}

		public CharacterCellController GetCharacterCell()
		{
			if (_characterCellsPool.Count == 0)
			{
				InstantiateCharacterCell();
			}

			// The popped cell is still inactive, so the caller has to activate it.
			return _characterCellsPool.Pop();
		}
		
		public void ReleaseCharacterCell(CharacterCellController characterCellController)
		{
			characterCellController.gameObject.SetActive(false);
			_characterCellsPool.Push(characterCellController);
		}

		private void InstantiateCharacterCell()
		{
			var characterCell = Object.Instantiate(characterCellPrefab, Vector3.zero, Quaternion.identity);
			characterCell.SetActive(false);
			characterCell.transform.SetParent(transform, false);
			_characterCellsPool.Push(characterCell.GetComponent<CharacterCellController>());
		}
	}
}
