/*
 * Builds ready-made grid decoration objects, one factory method per kind of list, each returning a
 * new GridDecoration typed to the row DTO it colours. Most methods follow one pattern: optional
 * even and odd row background colours, then GridMemberDecoration entries that each name a column
 * through MappingName and pair a predicate over the row object with colours for its true and false
 * outcomes. PodborDecoration differs: it adds no column entries and sets a fore colour predicate
 * instead. The methods share no state and each call makes new objects, so a caller may change a
 * returned decoration without affecting decorations from other calls.
 */
using System;
using System.Drawing;
using Common.DB;
using Common.Classes;
using Common.Interfaces;
using NorviTor.Controls;

namespace NorviTor.Classes
{
    public static class GridDecorations
    {
        /// <summary>
        /// Returns a CoupureDto decoration with nothing set on it, so it adds no row colours or
        /// column predicates and whatever GridDecoration has by default stays in place.
        /// </summary>
        public static IGridDecoration ActiveRowDecorator()
        {
            return new GridDecoration<CoupureDto>();
        }

        /// <summary>
        /// Alternating row backgrounds, where the three-argument Color.FromArgb gives an opaque
        /// colour from red, green and blue parts, plus three entries on the ReadOnly column keyed
        /// on State values 1, 2 and 3.
        /// </summary>
        public static IGridDecoration CoupureDecoration()
        {
            var decorator = new GridDecoration<CoupureDto>
            {
                EvenRowColor = Color.FromArgb(255, 192, 192),
                OddRowColor = Color.White
            };
            // Each State predicate checks HasValue before reading Value, so a row whose State is
            // null yields false instead of throwing InvalidOperationException.
            decorator.Decorations.Add(new GridMemberDecoration<CoupureDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 1,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            // The three entries test different values, so at most one can be true for a row; with
            // State 2 only this entry is true and gives State2ColumnColor, while the first and
            // third report false with State0ColumnColor.
            decorator.Decorations.Add(new GridMemberDecoration<CoupureDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 2,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            // All three entries target the same ReadOnly mapping and share State0ColumnColor as
            // the false colour, so a row whose State is null or outside 1 to 3 gets false and
            // State0ColumnColor from every entry.
            decorator.Decorations.Add(new GridMemberDecoration<CoupureDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 3,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// Same structure as CoupureDecoration but for PaymentDto rows, differing only in the even
        /// row colour; State values 1 to 3 map to State1ColumnColor through State3ColumnColor in
        /// the same order.
        /// </summary>
        public static IGridDecoration PaymentDecoration()
        {
            var decorator = new GridDecoration<PaymentDto>
            {
                EvenRowColor = Color.FromArgb(192, 192, 255),
                OddRowColor = Color.White
            };
            decorator.Decorations.Add(new GridMemberDecoration<PaymentDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 1,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<PaymentDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 2,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<PaymentDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == 3,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// For DocDto the predicates compare against DocState members rather than raw numbers:
        /// SentToServer pairs with State1ColumnColor, InProgress with State2ColumnColor and
        /// Completed with State3ColumnColor.
        /// </summary>
        public static IGridDecoration RequestDecoration()
        {
            var decorator = new GridDecoration<DocDto>
            {
                EvenRowColor = Color.FromArgb(224, 224, 224),
                OddRowColor = Color.White
            };
            // A null State, or any DocState other than these three, makes all three predicates
            // false, leaving State0ColumnColor from each entry.
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.SentToServer,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.InProgress,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.Completed,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// SaleDecoration, StorCheckDecoration and GoodsBackDecoration repeat RequestDecoration's
        /// three DocState entries exactly, and only EvenRowColor differs between the four, so a
        /// change to the state colouring has to be made in all four DocDto methods.
        /// </summary>
        public static IGridDecoration SaleDecoration()
        {
            var decorator = new GridDecoration<DocDto>
            {
                EvenRowColor = Color.FromArgb(192, 255, 192),
                OddRowColor = Color.White
            };
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.SentToServer,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.InProgress,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.Completed,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// Same DocState entries as RequestDecoration, with its own even row colour.
        /// </summary>
        public static IGridDecoration StorCheckDecoration()
        {
            var decorator = new GridDecoration<DocDto>
            {
                EvenRowColor = Color.FromArgb(192, 255, 255),
                OddRowColor = Color.White
            };
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.SentToServer,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.InProgress,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.Completed,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// Same DocState entries as RequestDecoration, with its own even row colour.
        /// </summary>
        public static IGridDecoration GoodsBackDecoration()
        {
            var decorator = new GridDecoration<DocDto>
            {
                EvenRowColor = Color.FromArgb(128, 192, 255),
                OddRowColor = Color.White
            };
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.SentToServer,
                PredicateTrueColor = Constants.State1ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.InProgress,
                PredicateTrueColor = Constants.State2ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DocDto>
            {
                MappingName = "ReadOnly",
                Predicate = d => d.State.HasValue && d.State.Value == DocState.Completed,
                PredicateTrueColor = Constants.State3ColumnColor,
                PredicateFalseColor = Constants.State0ColumnColor
            });

            return decorator;
        }

        /// <summary>
        /// Route rows get a single entry on the LicenceExpired column, and the row's LicenceExpired
        /// value is used directly as the predicate result with no HasValue check; true picks
        /// LicenceExpiredTrueColumnColor, false picks LicenceExpiredFalseColumnColor.
        /// </summary>
        public static IGridDecoration RouteDecoration()
        {
            var decorator = new GridDecoration<RouteDto>
            {
                EvenRowColor = Color.FromArgb(255, 255, 192),
                OddRowColor = Color.White,
            };
            decorator.Decorations.Add(new GridMemberDecoration<RouteDto>
            {
                MappingName = "LicenceExpired",
                Predicate = d => d.LicenceExpired,
                PredicateTrueColor = Constants.LicenceExpiredTrueColumnColor,
                PredicateFalseColor = Constants.LicenceExpiredFalseColumnColor
            });

            return decorator;
        }

        public static IGridDecoration SearchCustomerDecoration()
        {
            // Created without an initializer, so EvenRowColor and OddRowColor are not set here,
            // unlike RouteDecoration, which uses the same LicenceExpired entry.
            var decorator = new GridDecoration<CustomerDto>();
            decorator.Decorations.Add(new GridMemberDecoration<CustomerDto>
            {
                MappingName = "LicenceExpired",
                Predicate = d => d.LicenceExpired,
                PredicateTrueColor = Constants.LicenceExpiredTrueColumnColor,
                PredicateFalseColor = Constants.LicenceExpiredFalseColumnColor
            });
            return decorator;
        }

        /// <summary>
        /// Debet rows are coloured on the PaymentType column by four entries, one for each
        /// PaymentType value from 0 to 3.
        /// </summary>
        public static IGridDecoration DebetDecoration()
        {
            var decorator = new GridDecoration<DebetDto>
            {
                EvenRowColor = Color.FromArgb(192, 224, 255),
                OddRowColor = Color.White
            };
            // None of these entries set PredicateFalseColor, so a false outcome carries whatever
            // value GridMemberDecoration has by default. For example, PaymentType 2 makes only the
            // third entry true and gives PayTypeCashlessCheckColumnColor, while a null PaymentType
            // or a value of 4 makes all four false.
            decorator.Decorations.Add(new GridMemberDecoration<DebetDto>
            {
                MappingName = "PaymentType",
                Predicate = d => d.PaymentType.HasValue && d.PaymentType.Value == 0,
                PredicateTrueColor = Constants.PayTypeCashColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DebetDto>
            {
                MappingName = "PaymentType",
                Predicate = d => d.PaymentType.HasValue && d.PaymentType.Value == 1,
                PredicateTrueColor = Constants.PayTypeCashlessColumnColor
            });
            decorator.Decorations.Add(new GridMemberDecoration<DebetDto>
            {
                MappingName = "PaymentType",
                Predicate = d => d.PaymentType.HasValue && d.PaymentType.Value == 2,
                PredicateTrueColor = Constants.PayTypeCashlessCheckColumnColor
            });
            // Like the State predicates above, each PaymentType test reads Value only after
            // HasValue, so a null never throws here.
            decorator.Decorations.Add(new GridMemberDecoration<DebetDto>
            {
                MappingName = "PaymentType",
                Predicate = d => d.PaymentType.HasValue && d.PaymentType.Value == 3,
                PredicateTrueColor = Constants.PayTypeCheckFactColumnColor
            });
     
            return decorator;
        }

        public static IGridDecoration PodborDecoration()
        {
            // No row colours or column entries are set; ForeColorPredicate with PredicateForeColor
            // is used instead. A null RestCount or a RestCount of 0 gives true and Color.Gray,
            // while RestCount 5 gives false. A negative count also gives false, because only zero
            // is tested.
            var decorator = new GridDecoration<ProdRestDto>
            {
                ForeColorPredicate = d => !d.RestCount.HasValue || d.RestCount.Value == 0,
                PredicateForeColor = Color.Gray
            };
            return decorator;
        }

    }
}
