/*
 * Pairs a reference-type entity with an integer row position; the other wrappers in this folder
 * derive from it.
 */
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto;

public class NumericDto<T> where T: class
{
    public int Row { get; set; }

    public T Item { get; set; }

    public NumericDto(T item, int row)
    {
        Item = item;
        Row = row;
    }
}
