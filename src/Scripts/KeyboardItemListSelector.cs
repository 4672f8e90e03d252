/*
 * Keeps a selected index among itemCount items, with -1 meaning none. Moves past either end wrap
 * or clamp, depending on wrapping.
 */
using System;

public class KeyboardItemListSelector
{
	private readonly bool wrapping;
	private int itemCount;

	public int SelectedIndex { get; set; } = -1;

	public KeyboardItemListSelector(bool wrapping)
	{
		this.wrapping = wrapping;
	}

	public void SetItemCount(int count) {
		itemCount = count;
		// Shrinking the count pulls the selection to the last item, and a count of 0 gives -1.
		if(SelectedIndex >= count) {
			SelectedIndex = count - 1;
		}
	}

	public void ResetSelected() {
		SelectedIndex = -1;
	}

	public bool CanInteract() {
		return SelectedIndex >= 0 && SelectedIndex < itemCount;
	}

	public void Next() {
		Next(current => current + 1);
	}

	public void Previous() {
		Previous(current => current - 1);
	}

	public void Next(Func<int, int> nextIndexFrom) {
		select(nextIndexFrom(SelectedIndex));
	}

	public void Previous(Func<int, int> previousIndexFrom) {
		select(previousIndexFrom(SelectedIndex));
	}

	private void select(int index) {
		if(itemCount <= 0) {
			SelectedIndex = -1;
		}
		else if(index >= itemCount) {
			// With 5 items and 4 selected, Next asks for 5, which becomes 0 when wrapping and
			// stays 4 otherwise. From -1, Previous asks for -2 and lands on the last item or on 0.
			SelectedIndex = wrapping ? 0 : itemCount - 1;
		}
		else if(index < 0) {
			SelectedIndex = wrapping ? itemCount - 1 : 0;
		}
		else {
			SelectedIndex = index;
		}
	}
}
