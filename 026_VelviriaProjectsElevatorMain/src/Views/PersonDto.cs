/*
 * Wraps a FloatPersons entity and exposes the name of its FloatItem as Name.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Projects.Elevator.Data;
using Prism.Commands;
using Prism.Events;

namespace Velviria.Projects.Elevator.Main.Views
{
    public class PersonDto
    {
        public FloatPersons Person { get; set; }

        /// <summary>
        /// Person and Person.FloatItem are read on every access, so both must be set before Name is
        /// read.
        /// </summary>
        public string Name => Person.FloatItem.Name;
    }
}
