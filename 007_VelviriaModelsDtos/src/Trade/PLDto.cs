namespace Velviria.Models.Dtos.Trade;
