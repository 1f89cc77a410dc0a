/// <summary>
/// Groups connected specialisation boxes under one tree. Starting from the root, it walks
/// requiredFor links depth-first and stamps itself on each box, skipping any box that already has a
/// tree, which also ends cycles.
/// </summary>
public class SpecialisationPanelBoxTree
{
    public SpecialisationPanelBoxTree(SpecialisationPanelBox root)
    {
        AddToTree(root);
    }

    private void AddToTree(SpecialisationPanelBox box)
    {
        box.tree = this;
        if (box.requiredFor != null)
        {
            foreach (SpecialisationPanelBox item in box.requiredFor)
            {
                if (item.tree == null)
                {
                    AddToTree(item);
                }
            }
        }
    }
}
